/*
 * Handles item events for forms of type "DORBEFEN_VehInsp". On activation it fills in an empty
 * series and document type. A series change refreshes the document number, a document type change
 * clears the referenced code, and picking a delivery or goods receipt copies its number and date
 * onto the form. Most handlers freeze the form, build an empty vehicle inspection UDO through the
 * factory, fill it from the form, change fields and write it back with LoadToForm, then thaw. The
 * stored U_ObjType picks which choose-from-list and which link target the reference field uses,
 * set just before the list opens or the link is pressed.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using IForm = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    using VehicleInspection = CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;

    [EnableEvent("DORBEFEN_VehInsp")]
    class VehicleInspectionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Default and current size are both 490 high by 750 wide, the same pair OnFormLoadAfter
        /// falls back to. isInitResizing starts true and is cleared by OnFormResizeAfter.
        /// </summary>
        public VehicleInspectionEventHandler()
        {
            this.isInitResizing = true;
            defaultFormHeight = 490;
            defaultFormWidth = 750;
            currentFormHeight = 490;
            currentFormWidth = 750;
            dataSelectorType = "";
            validatingControls = new List<string>();

            InitializeFormResizeInfo();
        }

        /// <summary>
        /// The resizer gets the form's XML definition and an empty list of item rules, so no
        /// per-item resize entries are added here.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            List<IItemResizeInfo> myResizes = new List<IItemResizeInfo>(1);
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\VehicleInspection\DORBEFEN_VehicleInspectionForm.xml", myResizes);

        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent loPickerItemEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
                if (loPickerItemEvent.SelectedObjects != null)
                {
                    if (loPickerItemEvent.SelectedObjects.Rows.Count > 0)
                    {
                        // Only the delivery and goods receipt lists are handled; selections from
                        // any other choose-from-list on the form pass through untouched.
                        if (loPickerItemEvent.ChooseFromListUID == "CFL_GRPDoc" || loPickerItemEvent.ChooseFromListUID == "CFL_DlvDoc")
                        {

                            IForm form = itemEvent.CurrentForm;
                            // The UDO is only a carrier: filled from the form, changed, and
                            // written back, so fields this event does not set keep their on-screen
                            // values.
                            VehicleInspection.IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection) as VehicleInspection.IVehicleInspection;

                            (udo as API.Core.UIUDOBean).LoadFromForm(form);
                            
                            // In find mode the picked values are not written, so search criteria
                            // typed by the user are not replaced, though the load and store round
                            // trip still runs.
                            if (form.Mode != BoFormMode.fm_FIND_MODE) {
                                // Only row 0 of the selection is read; extra selected rows are
                                // ignored. DateTime.Parse on the next line uses the current
                                // culture, and a value it cannot parse throws into the catch
                                // below.
                                udo.U_GRCode = loPickerItemEvent.SelectedObjects.GetValue("DocNum", 0).ToString();
                                udo.U_Created = DateTime.Parse(loPickerItemEvent.SelectedObjects.GetValue("DocDate", 0).ToString());
                                udo.SetDefaultSeries();
                            }
                            (udo as API.Core.UIUDOBean).LoadToForm(form);
                            // An existing record that gets a new reference is switched to update
                            // mode so the form treats it as changed; add mode and find mode are
                            // left as they are.
                            if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);

            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IForm form = itemEvent.CurrentForm;
            try
            {
                // Each combo is checked separately, and both are skipped in find mode so search
                // values are not overwritten.
                if ((itemEvent.ItemUID == "SeriesCmb") && (form.Mode != BoFormMode.fm_FIND_MODE))
                {
                    try
                    {
                        form.Freeze(true);

                        // The UDO is read from the form only to get the newly chosen Series.
                        // GetNextDocumentNumber uses it for "DORBEFEN_VehInsp", and the result
                        // goes straight into DocNumTbx.
                        VehicleInspection.IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection) as VehicleInspection.IVehicleInspection;

                        (udo as API.Core.UIUDOBean).LoadFromForm(form);

                        (form.Items.Item("DocNumTbx").Specific as EditText).Value = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", udo.Series).ToString();

                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Changing the document type clears U_GRCode, because a number picked from one
                // document list does not belong to the other type.
                if ((itemEvent.ItemUID == "DocTypCmb") && (form.Mode != BoFormMode.fm_FIND_MODE))
                {
                    try
                    {
                        form.Freeze(true);

                        VehicleInspection.IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection) as VehicleInspection.IVehicleInspection;

                        (udo as API.Core.UIUDOBean).LoadFromForm(form);

                        udo.U_GRCode = "";

                        (udo as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The outer finally releases the form reference whichever branch ran, including
                // when neither combo matched.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width are read from the form XML under the "DORBEFEN_VehInsp_"
                // prefix, with a path relative to the working directory.
                int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");

                // A zero for either dimension counts as unread, so both fall back to 490 by 750;
                // any exception while reading does the same.
                if (height == 0 || width == 0)
                {
                    resizer = new RectangleResizer(490, 750);
                }
                else
                {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(490, 750);
            }
            isInitResizing = true;
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This runs before the list opens, so the field's choose-from-list is switched to
            // match the current document type in time for this pick.
            if (itemEvent.ItemUID == "GRecTbx")
            {
                IForm form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    VehicleInspection.IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection) as VehicleInspection.IVehicleInspection;

                    (udo as API.Core.UIUDOBean).LoadFromForm(form);

                    // If U_ObjType is neither "15" nor "20", the field keeps whatever list it had
                    // before.
                    SetChooseFromListInspectedDocument(form, udo.U_ObjType);

                    // The form is thawed in finally, and any error is reported to the user.
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Setting LinkedObject in the Before event decides which document type the link opens
            // when the press continues.
            if (itemEvent.ItemUID == "GRCodLnk")
            {
                IForm form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    VehicleInspection.IVehicleInspection udo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection) as VehicleInspection.IVehicleInspection;

                    (udo as API.Core.UIUDOBean).LoadFromForm(form);

                    SetLinkObjectTransactionDocument(form, udo.U_ObjType);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
                
            }
        }


        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IForm form = itemEvent.CurrentForm;
            ComboBox docTypCmb = null;
            ComboBox seriesCmb = null;
            EditText grpCodeTbx = null;
            try
            {
                form.Freeze(true);

                seriesCmb = form.Items.Item("SeriesCmb").Specific as ComboBox;

                // An empty series is set to the first entry by index. The document type below gets
                // the same treatment.
                if (string.IsNullOrWhiteSpace(seriesCmb.Value))
                {
                    seriesCmb.Select(0, BoSearchKey.psk_Index);
                }

                docTypCmb = form.Items.Item("DocTypCmb").Specific as ComboBox;
                if (string.IsNullOrWhiteSpace(docTypCmb.Value))
                {
                    // Only when the document type was empty does the reference field also get
                    // focus, so grpCodeTbx stays null in every other path.
                    docTypCmb.Select(0, BoSearchKey.psk_Index);

                    grpCodeTbx = (EditText)form.Items.Item("GRecTbx").Specific;
                    grpCodeTbx.Active = true;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(grpCodeTbx);
                Core.DI.Tools.Memory.ReleaseComObject(docTypCmb);
                Core.DI.Tools.Memory.ReleaseComObject(seriesCmb);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
            
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IForm form = itemEvent.CurrentForm;
            try
            {
                // Any resize event reaching this handler clears isInitResizing, even before the
                // form type check.
                this.isInitResizing = false;
                if (itemEvent.FormTypeEx.Equals("DORBEFEN_VehInsp"))
                {
                    // form is reassigned to the instance from the application's Forms collection,
                    // and it is this reference the finally releases.
                    form = this.application.Forms.Item(itemEvent.FormUID);
                    try
                    {
                        // Only visible forms are laid out again, and any error during resizing is
                        // ignored so the event still completes.
                        if (form.VisibleEx)
                        {
                            this.formresizer.Resize(ref form);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for this form type, so events from other forms are not handled
            // here.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_VehInsp");
        }

        /// <summary>
        /// Maps "15" to CFL_DlvDoc and "20" to CFL_GRPDoc, the two IDs OnChooseFromListAfter
        /// accepts, so a pick from either list ends up in U_GRCode.
        /// </summary>
        internal static void SetChooseFromListInspectedDocument(IForm form, string objectType)
        {
            EditText grecTbx = (EditText)form.Items.Item("GRecTbx").Specific;

            switch (objectType)
            {
                case "15":
                    grecTbx.ChooseFromListUID = "CFL_DlvDoc";
                    break;
                case "20":
                    grecTbx.ChooseFromListUID = "CFL_GRPDoc";
                    break;
            }
        }

        /// <summary>
        /// Uses the same codes as the list switch: "15" opens delivery notes and "20" opens goods
        /// receipt POs. Other values leave the link target unchanged.
        /// </summary>
        internal static void SetLinkObjectTransactionDocument(IForm form, string objectType)
        {
            LinkedButton grCodeLinkBtn = (LinkedButton)form.Items.Item("GRCodLnk").Specific;
            switch (objectType)
            {
                case "15":
                    grCodeLinkBtn.LinkedObject = BoLinkedObject.lf_DeliveryNotes;
                    break;
                case "20":
                    grCodeLinkBtn.LinkedObject = BoLinkedObject.lf_GoodsReceiptPO;
                    break;
            }
        }
    }
}
