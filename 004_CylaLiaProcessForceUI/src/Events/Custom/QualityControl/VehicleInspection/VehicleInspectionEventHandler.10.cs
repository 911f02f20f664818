/*
 * Keeps the vehicle inspection form in SAP Business One in step with the document it shows,
 * reacting to its item events. Handlers that touch document data create a new vehicle inspection
 * object from the document factory and load it from the form. Some then change fields and write
 * the object back, so the form itself is the only document state kept between events. The value of
 * U_ObjType, "15" or "20", picks the choose-from-list for GRecTbx and the linked object for
 * GRCodLnk, and each is set just before the list or link opens. Resizing relies on the
 * isInitResizing flag and on resizers built in the constructor and on form load, and COM
 * references taken from events are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Search.Factory;
using CylaLia.ProcessForce.API.Core.Messages;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Objects.Methods;
using CylaLia.ProcessForce.API.Objects;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    /// <summary>
    /// Handles item events only for forms whose type is DORBEFEN_VehInsp; HandleEvent repeats the same
    /// check at run time.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInsp")]
    class VehicleInspectionEventHandler : ApplicationItemEvent
    {
        #region Constructor
        public VehicleInspectionEventHandler()
        {
            // Starts with 490 by 750 as both the default and the current size, the same fallback
            // size OnFormLoadAfter uses when the form XML gives none.
            isInitResizing = true;
            defaultFormHeight = 490;
            defaultFormWidth = 750;
            currentFormHeight = 490;
            currentFormWidth = 750;
            dataSelectorType = "";
            validatingControls = new List<string>();
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The list is left empty, so formresizer gets no per-item resize info from here;
            // OnFormResizeAfter later calls its Resize on the visible form.
            List<CylaLia.Core.UI.Tools.IItemResizeInfo> formItems = new List<Core.UI.Tools.IItemResizeInfo>(1);

            // The XML path is built from the process working directory, so it depends on where the
            // application was started.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\VehicleInspection\DORBEFEN_VehicleInspectionForm.xml", formItems);
        }
        #endregion Constructor


        #region Events
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent;
            Form form = null;
            try
            {
                cflEvent = itemEvent.CFL_Event;
                // Nothing happens when the list closes with no choice. Only the first selected
                // row, index 0, is read even if several are returned.
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    // Only the two document lists that SetChooseFromListInspectedDocument assigns
                    // to GRecTbx are handled here.
                    if (cflEvent.ChooseFromListUID == "CFL_GRPDoc" || cflEvent.ChooseFromListUID == "CFL_DlvDoc")
                    {
                        form = itemEvent.CurrentForm;
                        API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection vehicleInspection = UdoFactoryClass.CreateDocument("", ObjectTypes.ptVehicleInspection) as API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection;
                        ((API.Core.UIUDOBean)vehicleInspection).LoadFromForm(form);

                        // In find mode the object is written back unchanged, so the user's search
                        // values are not replaced by the chosen document's number and date.
                        if (form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            vehicleInspection.U_GRCode = cflEvent.SelectedObjects.GetValue("DocNum", 0).ToString();
                            // DateTime.Parse uses the current culture. A value it cannot parse
                            // throws before LoadToForm, so the error is registered and the form
                            // keeps its previous values.
                            vehicleInspection.U_Created = DateTime.Parse(cflEvent.SelectedObjects.GetValue("DocDate", 0).ToString());
                            vehicleInspection.SetDefaultSeries();
                        }

                        ((API.Core.UIUDOBean)vehicleInspection).LoadToForm(form);                        
                        // Any mode other than add or find becomes update, so that the changed reference
                        // gets saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception E)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
            }
            finally
            {
                // Releases the event's form reference on every path; it is still null when no row
                // was chosen or the list did not match.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        // Freezing stops repaints while the form is read and written; the matching
                        // Freeze(false) is in finally, so the form unfreezes even if a step
                        // throws.
                        form.Freeze(true);
                        API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection vehicleInspection = UdoFactoryClass.CreateDocument("", ObjectTypes.ptVehicleInspection) as API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection;
                            ((API.Core.UIUDOBean)vehicleInspection).LoadFromForm(form);
                        var txt = form.Items.Item("DocNumTbx").Specific as EditText;
                        // The next number is taken for the object "DORBEFEN_VehInsp" and the
                        // series just selected, which LoadFromForm has read from the form. It is
                        // written straight into DocNumTbx rather than through LoadToForm.
                        var nextDocNum = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", vehicleInspection.Series);
                        txt.Value = nextDocNum.ToString();
                    }
                    catch (Exception E)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                // Changing the document type clears U_GRCode, so a receipt reference picked under
                // the previous type is not left on the form.
                if (itemEvent.ItemUID == "DocTypCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        form.Freeze(true);
                        API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection vehicleInspection = UdoFactoryClass.CreateDocument("", ObjectTypes.ptVehicleInspection) as API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection;
                        ((API.Core.UIUDOBean)vehicleInspection).LoadFromForm(form);
                        vehicleInspection.U_GRCode = "";
                        ((API.Core.UIUDOBean)vehicleInspection).LoadToForm(form);
                    }
                    catch (Exception E)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // This outer finally runs after the inner ones have unfrozen the form, so the
                // reference is released last.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes are read from the same form XML using the prefix "DORBEFEN_VehInsp_".
                // A read that throws is caught below and falls back to 490 by 750.
                int defaultHeight = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                // A zero in either size discards both. For example, a height of 600 with a width
                // of 0 gives a 490 by 750 resizer, not 600 by 750.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    resizer = new RectangleResizer(490, 750);
                }
                else
                {
                    resizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(490, 750);
            }
            // Each load sets the flag back to true, and the next OnFormResizeAfter clears it.
            isInitResizing = true;
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRecTbx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection vehicleInspection = UdoFactoryClass.CreateDocument("", ObjectTypes.ptVehicleInspection) as API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection;
                        ((API.Core.UIUDOBean)vehicleInspection).LoadFromForm(form);
                    // Sets the list before it opens, so it searches deliveries or goods receipt
                    // POs to match the document type. Other object types leave the list as it was.
                    SetChooseFromListInspectedDocument(form, vehicleInspection.U_ObjType);
                }
                catch (Exception E)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                }
                finally { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRCodLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection vehicleInspection = UdoFactoryClass.CreateDocument("", ObjectTypes.ptVehicleInspection) as API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection;
                        ((API.Core.UIUDOBean)vehicleInspection).LoadFromForm(form);
                    // Set before the press is processed, so the link opens the document type that
                    // matches U_ObjType.
                    SetLinkObjectTransactionDocument(form, vehicleInspection.U_ObjType);
                }
                catch (Exception E)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                }
                finally { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
            }
        }

        // Default settings
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Fills defaults on each activation, but only for combos that are still empty, so
            // values the user has chosen are kept.
            Form form = itemEvent.CurrentForm;
            ComboBox docType = default(ComboBox);
            ComboBox series = default(ComboBox);
            EditText groupReceipt = default(EditText);

            try
            {
                form.Freeze(true);
                series = form.Items.Item("SeriesCmb").Specific as ComboBox;
                if (string.IsNullOrWhiteSpace(series.Value))
                {
                    // Selects the first entry by index. If the combo has no valid values, Select
                    // throws and the error is registered.
                    series.Select(0, BoSearchKey.psk_Index);
                }

                docType = form.Items.Item("DocTypCmb").Specific as ComboBox;
                if (string.IsNullOrWhiteSpace(docType.Value))
                {
                    docType.Select(0, BoSearchKey.psk_Index);
                    // Focus moves to the receipt field only when the document type was defaulted.
                    groupReceipt = form.Items.Item("GRecTbx").Specific as EditText;
                    groupReceipt.Active = true;
                }
            }
            catch (Exception E)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
            }
            finally
            {
                form.Freeze(false);
                // Each reference is released in turn; groupReceipt, docType or series are still
                // null if they were never assigned.
                Memory.ReleaseComObject(groupReceipt);
                Memory.ReleaseComObject(docType);
                Memory.ReleaseComObject(series);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Any resize ends the initial-resize state set in the constructor and in
                // OnFormLoadAfter.
                isInitResizing = false;
                if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                {
                    // Fetches the form again by its UID, and this form is the one released in the
                    // finally block. The reference from the event is released first.
                    Memory.ReleaseComObject(form);
                    form = application.Forms.Item(itemEvent.FormUID);
                    try
                    {
                        // Only visible forms are resized. Errors from Resize are swallowed by the
                        // empty catch, so they never reach the error handler.
                        if (form.VisibleEx)
                        {
                            formresizer.Resize(ref form);
                        }
                    }
                    catch { }
                }
            }
            finally
            { Memory.ReleaseComObject(form); }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
           bool res = itemEvent.FormTypeEx == "DORBEFEN_VehInsp" ? true : false;
            return res;
        }
        #endregion Events


        #region Helper methods
        internal static void SetChooseFromListInspectedDocument(Form form, string objectType)
        {
            EditText groupReceipt = form.Items.Item("GRecTbx").Specific as EditText;
            // Case "15" picks the delivery list and case "20" the goods receipt PO list. A null or
            // other value matches no case and leaves the current list.
            switch (objectType)
            {
                case "15":
                    groupReceipt.ChooseFromListUID = "CFL_DlvDoc";
                    break;
                case "20":
                    groupReceipt.ChooseFromListUID = "CFL_GRPDoc";
                    break;
            }
        }

        internal static void SetLinkObjectTransactionDocument(Form form, string objectType)
        {
            SAPbouiCOM.LinkedButton linkedButton = form.Items.Item("GRCodLnk").Specific as SAPbouiCOM.LinkedButton;
            // Uses the same codes as SetChooseFromListInspectedDocument, so the link opens the
            // same kind of document the list chose from. Other values leave the linked object as
            // it was.
            switch (objectType)
            {
                case "15":
                    linkedButton.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_DeliveryNotes;
                    break;
                case "20":
                    linkedButton.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_GoodsReceiptPO;
                    break;
            }
        }
        #endregion Helper methods
    }
}
