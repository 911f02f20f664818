/*
 * Handles the UI events of the DORBEFEN_VehInsp vehicle inspection form, so that the form's
 * inspected-document fields follow the chosen document type. Most handlers follow the same
 * pattern: a vehicle inspection document object is loaded from the form, read or changed, and then
 * written back with LoadToForm. The document type code stored in U_ObjType decides both which
 * choose-from-list GRecTbx opens and which object type the GRCodLnk link button opens. Each
 * handler releases the COM objects it fetched in a finally block. The form's default size is read
 * from the form XML when the form loads, and the stored resize info is applied on later resizes.
 */
using System;
using System.IO;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.UI.Events.Helpers;

using NLog;

using SAPbouiCOM;

using BoFormMode = SAPbouiCOM.BoFormMode;
using ExceptionHandler = CylaLia.Core.Exceptions.ExceptionHandler;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    /// <summary>
    /// Registers the handler for the DORBEFEN_VehInsp form type, the same type HandleEvent accepts.
    /// </summary>
    [EnableEventAttribute("DORBEFEN_VehInsp")]
    internal class VehicleInspectionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the starting size to 490 by 750, the same fallback size OnFormLoadAfter uses when
        /// the XML gives no usable size.
        /// </summary>
        public VehicleInspectionEventHandler()
        {
            // initial form size for integration with automatic formresize 
            isInitResizing = true;
            defaultFormHeight = 490;
            defaultFormWidth = 750;
            currentFormHeight = 490;
            currentFormWidth = 750;
            dataSelectorType = "";
            validatingControls = new System.Collections.Generic.List<string>();
            InitializeFormResizeInfo();
        }
        
        /// <summary>
        /// Builds the resizer used by OnFormResizeAfter. It is given the form XML path relative to
        /// the working directory and an empty item list.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            System.Collections.Generic.List<CylaLia.Core.UI.Tools.IItemResizeInfo> itemsResizeInfo = new System.Collections.Generic.List<CylaLia.Core.UI.Tools.IItemResizeInfo>(1);
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\VehicleInspection\\DORBEFEN_VehicleInspectionForm.xml", itemsResizeInfo);
        }


        /// <summary>
        /// After a goods receipt PO or delivery has been picked, copies its number and date into
        /// the inspection and sets the default series.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var choose = itemEvent.CFL_Event;
                // Returns early when nothing was selected, so GetValue at row 0 is only read when
                // at least one row exists.
                if (choose.SelectedObjects != null && choose.SelectedObjects.Rows.Count > 0)
                {
                    if (choose.ChooseFromListUID == "CFL_GRPDoc" || choose.ChooseFromListUID == "CFL_DlvDoc")
                    {
                        Form form = itemEvent.CurrentForm;

                        IVehicleInspection vehicleInspectionSet = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection) as IVehicleInspection;
                        (vehicleInspectionSet as UIUDOBean).LoadFromForm(form);
                        // In find mode the picked values are not copied. The object is still
                        // written back to the form, and the mode check below then switches the
                        // form to update mode.
                        if (form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            vehicleInspectionSet.U_GRCode = choose.SelectedObjects.GetValue("DocNum", 0).ToString();
                            // DateTime.Parse uses the current culture. A date string it cannot
                            // read throws, and the catch below registers that error.
                            vehicleInspectionSet.U_Created = DateTime.Parse(choose.SelectedObjects.GetValue("DocDate", 0).ToString());

                            vehicleInspectionSet.SetDefaultSeries();
                        }
                        (vehicleInspectionSet as UIUDOBean).LoadToForm(form);
                        // Add mode is left as it is so that a new inspection is still added. Any
                        // other mode becomes update mode, so the changed fields can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, check: true, ex);
            }
        }

        /// <summary>
        /// Reacts to changes in the two combo boxes, except in find mode. The outer finally
        /// releases the form even when neither item matched.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // A new series has its own numbering, so DocNumTbx is refilled with the next
                // number for that series, for example 42 when the series last issued 41.
                if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        form.Freeze(true);
                        IVehicleInspection vehicleInspectionSet = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                        (vehicleInspectionSet as UIUDOBean).LoadFromForm(form);
                        EditText uDocNum = form.Items.Item("DocNumTbx").Specific as EditText;
                        int nextNumber = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", vehicleInspectionSet.Series);
                        uDocNum.Value = nextNumber.ToString();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, check: true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Changing the document type clears U_GRCode, because a document picked under the
                // old type no longer matches the new choose-from-list.
                if (itemEvent.ItemUID == "DocTypCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        form.Freeze(true);
                        IVehicleInspection vehicleInspectionSet = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                        (vehicleInspectionSet as UIUDOBean).LoadFromForm(form);
                        vehicleInspectionSet.U_GRCode = "";
                        (vehicleInspectionSet as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, check: true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reads the default height and width from the form XML. If either is 0, or reading throws,
        /// it uses 490 by 750.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                if (height == 0 || width == 0)
                    resizer = new RectangleResizer(490, 750);
                else
                    resizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {

                resizer = new RectangleResizer(490, 750);
            }
            finally
            {
                // Marks the form as initially resizing again. OnFormResizeAfter clears this flag
                // on the next resize.
                isInitResizing = true;
            }
        }

        /// <summary>
        /// Before the GRecTbx list opens, points it at the list that matches the current document
        /// type.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRecTbx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IVehicleInspection vehicleInspectionSet = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                    (vehicleInspectionSet as UIUDOBean).LoadFromForm(form);
                    SetChooseFromListInspectedDocument(form, vehicleInspectionSet.U_ObjType);
                    form.Freeze(false);
                }
                catch
                {
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Object type "15" selects the delivery list CFL_DlvDoc and "20" selects the goods receipt
        /// PO list CFL_GRPDoc. Any other value leaves the current list unchanged.
        /// </summary>
        internal static void SetChooseFromListInspectedDocument(Form form, string objectType)
        {
            EditText uselectobject = form.Items.Item("GRecTbx").Specific as EditText;
            switch (objectType)
            {
                case "15":
                    uselectobject.ChooseFromListUID = "CFL_DlvDoc";
                    break;
                case "20":
                    uselectobject.ChooseFromListUID = "CFL_GRPDoc";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Before the GRCodLnk link is followed, sets its target object type from the inspection's
        /// U_ObjType.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRCodLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IVehicleInspection vehicleInspectionSet = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                    (vehicleInspectionSet as UIUDOBean).LoadFromForm(form);
                    SetLinkObjectTransactionDocument(form, vehicleInspectionSet.U_ObjType);
                    form.Freeze(false);
                }
                catch
                { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// Uses the same "15" and "20" codes as SetChooseFromListInspectedDocument, so the link
        /// opens the same kind of document the list picked from. Other codes leave the link target
        /// as it was.
        /// </summary>
        internal static void SetLinkObjectTransactionDocument(Form form, string objectType)
        {
            LinkedButton linkBtn = form.Items.Item("GRCodLnk").Specific as LinkedButton;
            switch (objectType)
            {
                case "15":
                    linkBtn.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_DeliveryNotes;
                    break;
                case "20":
                    linkBtn.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_GoodsReceiptPO;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// On activation, fills empty combo boxes with their first entry, so a new inspection
        /// starts with a series and a document type.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ComboBox comboseies = null;
            ComboBox comboDocType = null;
            EditText txtGRec = null;
            try
            {
                form.Freeze(true);
                comboseies = form.Items.Item("SeriesCmb").Specific;
                if (string.IsNullOrWhiteSpace(comboseies.Value))
                    comboseies.Select(0, BoSearchKey.psk_Index);
                comboDocType = form.Items.Item("DocTypCmb").Specific;
                // Focus moves to GRecTbx only when the document type was empty, which in practice
                // means a freshly opened form.
                if (string.IsNullOrWhiteSpace(comboDocType.Value))
                {
                    comboDocType.Select(0, BoSearchKey.psk_Index);

                    txtGRec = form.Items.Item("GRecTbx").Specific;
                    txtGRec.Active = true;


                }
                form.Freeze(false);
            }
            catch
            { }
            finally
            {
                // Releases in reverse order of fetching. txtGRec and the combo boxes stay null if
                // their step was never reached.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(txtGRec);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(comboDocType);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(comboseies);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Clears the initial-resize flag, then applies the stored resize info to the form, but
        /// only when it is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                isInitResizing = false;
                if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                {
                    // The form is fetched again by its UID from the application before it is
                    // resized. Errors during the resize are ignored.
                    form = base.application.Forms.Item(itemEvent.FormUID);
                    try
                    {
                        if (form.VisibleEx)
                            formresizer.Resize(ref form);
                    }
                    catch
                    { }
                }

            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Claims only events whose form type is DORBEFEN_VehInsp, the same type named in the
        /// EnableEventAttribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_VehInsp";
        }
    }
}
