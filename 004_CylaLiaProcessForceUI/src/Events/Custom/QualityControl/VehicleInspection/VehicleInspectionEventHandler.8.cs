/*
 * Drives the vehicle inspection form (form type "DORBEFEN_VehInsp") in the SAP Business One UI:
 * HandleEvent claims only that form type, and the overridden handlers react to its list, combo,
 * link, activation and resize events. Most handlers use the same round trip. They create an
 * IVehicleInspection document, fill it from the form with LoadFromForm, change fields, and write
 * it back with LoadToForm. The document type in U_ObjType selects which choose-from-list and which
 * linked object the goods receipt field uses, and the two static helpers do that switching. The
 * inherited fields formresizer and resizer are built in the constructor and at form load, and
 * formresizer is then used on each resize.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    internal class VehicleInspectionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the inherited sizing fields to a 490 high by 750 wide default, which
        /// OnFormLoadAfter also falls back to, then builds the resize description.
        /// </summary>
        public VehicleInspectionEventHandler()
        {
            isInitResizing = true;
            defaultFormHeight = 490;
            defaultFormWidth = 750;
            currentFormHeight = 490;
            currentFormWidth = 750;
            dataSelectorType = "";
            validatingControls = new List<string>();


            InitializeFormResizeInfo();
        }
        /// <summary>
        /// Builds formresizer from the form XML under the process's current directory. The list of
        /// item resize entries is passed empty, so no per-item rules are added here.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                var list = new List<IItemResizeInfo>(1);


                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\VehicleInspection\DORBEFEN_VehicleInspectionForm.xml", list);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// After a pick from the goods receipt field's list, copies row 0 of the selection into the
        /// document. DocNum goes to U_GRCode and DocDate to U_Created, and the default series is
        /// reset. It acts only for the two lists that SetChooseFromListInspectedDocument assigns
        /// and only when at least one row was picked. In find mode the form is read and written
        /// back without copying, so search criteria are left as entered.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl = itemEvent.CFL_Event;
                if (cfl.SelectedObjects == null || cfl.SelectedObjects.Rows.Count <= 0) return;
                if (cfl.ChooseFromListUID != "CFL_GRPDoc" && cfl.ChooseFromListUID != "CFL_DlvDoc") return;
                var form = itemEvent.CurrentForm;
                var vehInspDoc = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_F_DORBEFEN_VehInsp_D) as IVehicleInspection;
                (vehInspDoc as API.Core.UIUDOBean).LoadFromForm(form);
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    vehInspDoc.U_GRCode = cfl.SelectedObjects.GetValue("DocNum", 0).ToString();
                    // DateTime.Parse reads the DocDate text with the current culture, and a value
                    // it cannot parse throws into the catch below, which registers the error.
                    vehInspDoc.U_Created = DateTime.Parse(cfl.SelectedObjects.GetValue("DocDate", 0).ToString());
                    vehInspDoc.SetDefaultSeries();
                }
                (vehInspDoc as API.Core.UIUDOBean).LoadToForm(form);
                // A form already showing a saved record, for example in OK mode, is switched to
                // update mode so the new reference gets saved. Add mode is left alone so the
                // record is still added, and find mode is left alone so the search is kept.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Handles two combos outside find mode, each inside its own freeze and error handling. A
        /// series change shows the next document number for that series. A document type change
        /// clears the chosen goods receipt code. The outer finally releases the form whichever
        /// branch ran.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        try
                        {
                            form.Freeze(true);
                            // The form is read first so that vehInspDoc.Series holds the series
                            // just selected in the combo when the next number is requested.
                            var vehInspDoc = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_F_DORBEFEN_VehInsp_D) as IVehicleInspection;
                            (vehInspDoc as API.Core.UIUDOBean).LoadFromForm(form);
                            SAPbouiCOM.EditText docNumTbx = form.Items.Item("DocNumTbx").Specific as SAPbouiCOM.EditText;
                            int nextDocNumber = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", vehInspDoc.Series);
                            docNumTbx.Value = nextDocNumber.ToString();
                        }
                        catch (Exception ex)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    if (itemEvent.ItemUID == "DocTypCmb" && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        try
                        {
                            form.Freeze(true);
                            var vehInspDoc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_F_DORBEFEN_VehInsp_D) as IVehicleInspection;
                            (vehInspDoc as API.Core.UIUDOBean).LoadFromForm(form);
                            // After a type change, a code picked under the previous type no longer
                            // matches the list that GRecTbx will open for the new type.
                            vehInspDoc.U_GRCode = "";
                            (vehInspDoc as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Reads the default height and width for the "DORBEFEN_VehInsp_" prefix from the form XML.
        /// If either value comes back 0, for example a height of 500 with a width of 0, or if
        /// reading throws, resizer gets the 490 by 750 default instead.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = 0, defaultWidth = 0;
                try
                {
                    defaultHeight = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                    defaultWidth = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        resizer = new RectangleResizer(490, 750);
                    }
                    else
                    {
                        resizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception ex)
                {
                    resizer = new RectangleResizer(490, 750);
                }
                isInitResizing = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Before the list on GRecTbx opens, points it at the list that matches the current
        /// U_ObjType. This way OnChooseFromListAfter receives one of the two list IDs it accepts.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "GRecTbx")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        var vehInspDoc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_F_DORBEFEN_VehInsp_D) as IVehicleInspection;
                        (vehInspDoc as API.Core.UIUDOBean).LoadFromForm(form);
                        // A type other than the two handled ones leaves whatever list GRecTbx
                        // already had.
                        SetChooseFromListInspectedDocument(form, vehInspDoc.U_ObjType);
                        // The form is unfrozen in the finally block, even if an error occurs.
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Before the link arrow next to the goods receipt code is followed, sets its target object
        /// from U_ObjType so the arrow opens the matching document kind.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "GRCodLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        var vehInspDoc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.UDO_F_DORBEFEN_VehInsp_D) as IVehicleInspection;
                        (vehInspDoc as API.Core.UIUDOBean).LoadFromForm(form);
                        SetLinkObjectTransactionDocument(form, vehInspDoc.U_ObjType);
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// On each activation, picks the first series and the first document type if their combos
        /// are empty. GRecTbx gets focus only when the document type was empty. A record that is
        /// already filled in keeps its values and focus.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ComboBox series = null;
                SAPbouiCOM.ComboBox DocType = null;
                SAPbouiCOM.EditText GRecTbx = null;
                try
                {
                    form.Freeze(true);
                    series = form.Items.Item("SeriesCmb").Specific;
                    if (string.IsNullOrWhiteSpace(series.Value))
                    {
                        series.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
                    }
                    DocType = form.Items.Item("DocTypCmb").Specific;
                    if (string.IsNullOrWhiteSpace(DocType.Value))
                    {
                        DocType.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
                        GRecTbx = form.Items.Item("GRecTbx").Specific;
                        GRecTbx.Active = true;
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The COM wrappers are released in the finally so they are freed even when a
                    // lookup fails part way.
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(GRecTbx);
                    Core.DI.Tools.Memory.ReleaseComObject(DocType);
                    Core.DI.Tools.Memory.ReleaseComObject(series);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Clears isInitResizing and looks the form up again by its UID. It applies formresizer
        /// only when the event's form type matches and the form is visible. Any exception from the
        /// resize itself is ignored, so it does not reach the error handler.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form pForm = itemEvent.CurrentForm;
                try
                {
                    isInitResizing = false;
                    if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                    {
                        pForm = base.application.Forms.Item(itemEvent.FormUID);
                        try
                        {
                            if (pForm.VisibleEx)
                            {
                                formresizer.Resize(ref pForm);
                            }
                        }
                        catch { }
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(pForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The event dispatch uses this result, so only forms whose FormTypeEx is exactly
        /// "DORBEFEN_VehInsp" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_VehInsp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Maps the document type to the list used by GRecTbx. "15" selects CFL_DlvDoc and "20"
        /// selects CFL_GRPDoc. Any other value, null included, matches no case and changes nothing.
        /// </summary>
        internal static void SetChooseFromListInspectedDocument(SAPbouiCOM.Form form, string objectType)
        {
            try
            {
                SAPbouiCOM.EditText GRecTbx = form.Items.Item("GRecTbx").Specific as SAPbouiCOM.EditText;
                switch (objectType)
                {
                    case "15":
                        {
                            GRecTbx.ChooseFromListUID = "CFL_DlvDoc";
                            break;
                        }
                    case "20":
                        {
                            GRecTbx.ChooseFromListUID = "CFL_GRPDoc";
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Same mapping for the link button. "15" links to delivery notes and "20" links to goods
        /// receipt POs, and any other value leaves the current linked object in place.
        /// </summary>
        internal static void SetLinkObjectTransactionDocument(SAPbouiCOM.Form form, string objectType)
        {
            try
            {
                SAPbouiCOM.LinkedButton GRCodLnk = form.Items.Item("GRCodLnk").Specific as SAPbouiCOM.LinkedButton;
                switch (objectType)
                {
                    case "15":
                        {
                            GRCodLnk.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_DeliveryNotes;
                            break;
                        }
                    case "20":
                        {
                            GRCodLnk.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_GoodsReceiptPO;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
