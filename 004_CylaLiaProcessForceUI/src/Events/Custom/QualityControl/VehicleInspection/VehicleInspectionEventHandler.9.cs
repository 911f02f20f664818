/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_VehInsp", a vehicle inspection
 * document. Most handlers round-trip form data through a vehicle inspection object: they create an
 * empty document with the factory, fill it from the form with LoadFromForm, change fields, and
 * write it back with LoadToForm. The inspected document's object type ("20" or "15") decides which
 * choose-from-list GRecTbx uses and what GRCodLnk opens, and these are set just before the list
 * opens or the link is pressed. The resize state (isInitResizing, formresizer, resizer) is set up
 * in the constructor and on form load and is used on resize. The form wrappers taken from events
 * are released with Memory.ReleaseComObject in finally blocks.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.Models.Logging;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.QualityControl.VehicleInspection;
using CylaLia.ProcessForce.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    [ExtremeLogging]
    internal class VehicleInspectionEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The default and current size of 490 by 750 matches the fallback size used in
        /// OnFormLoadAfter. isInitResizing stays true until the first resize event clears it.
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

            // formresizer is built here, so it already exists when OnFormResizeAfter calls Resize
            // on it.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The list stays empty, so no per-item resize entries are passed to
                // FormResizeInfo.
                List<CylaLia.Core.UI.Tools.IItemResizeInfo> list = new List<CylaLia.Core.UI.Tools.IItemResizeInfo>(1); ;

                // This is the same form XML that OnFormLoadAfter reads for default sizes, but the
                // path here is joined with backslashes.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\VehicleInspection\\DORBEFEN_VehicleInspectionForm.xml", list);
            }
            catch (Exception ex)
            {
                // The bare throw keeps the original stack, so a failure here makes the constructor
                // fail.
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;

                // Nothing happens when the selection was cancelled or is empty. Only row 0 of the
                // selection is used.
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    // These are the two lists that SetChooseFromListInspectedDocument can attach
                    // to GRecTbx.
                    if (cflEvent.ChooseFromListUID == "CFL_GRPDoc" || cflEvent.ChooseFromListUID == "CFL_DlvDoc")
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                        // The document starts empty and is filled from the form, so fields this
                        // handler does not touch go back to the form unchanged.
                        var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection) as CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection;

                        (document as UIUDOBean).LoadFromForm(form);
                        // In find mode the selected document's number and date are not copied and
                        // no series is defaulted; the form's values are only reloaded.
                        if (form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            document.U_GRCode = cflEvent.SelectedObjects.GetValue("DocNum", 0).ToString();
                            // DateTime.Parse uses the current culture. If DocDate cannot be
                            // parsed, the exception reaches the outer catch and is reported.
                            document.U_Created = DateTime.Parse(cflEvent.SelectedObjects.GetValue("DocDate", 0).ToString());
                            document.SetDefaultSeries();
                        }
                        (document as UIUDOBean).LoadToForm(form);
                        // Add and find modes are left as they are. Any other mode is switched to
                        // update mode so that the changed values can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(form);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported through ExceptionHandler instead of being rethrown.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The next number for the chosen series goes straight into DocNumTbx instead of
                // through the document. For example, if GetNextDocumentNumber returns 105, the box
                // shows "105".
                if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        // Every Freeze(true) is paired with Freeze(false) in the matching finally,
                        // so the form is unfrozen even after an error.
                        form.Freeze(true);
                        var document = (CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                        (document as UIUDOBean).LoadFromForm(form);
                        var ctrl = form.Items.Item("DocNumTbx").Specific as EditText;
                        int tmp = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", document.Series);
                        ctrl.Value = tmp.ToString();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Changing the document type clears U_GRCode, so a code picked from the other
                // type's list is not kept.
                if (itemEvent.ItemUID == "DocTypCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        form.Freeze(true);
                        var document = (CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                        (document as UIUDOBean).LoadFromForm(form);
                        document.U_GRCode = "";
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The outer finally releases the form after both branches. The inner finally
                // blocks only unfreeze it.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                try
                {
                    // Default height and width are read from the form XML for the
                    // "DORBEFEN_VehInsp_" prefix. If either is 0, or if reading throws, the
                    // resizer falls back to 490 by 750.
                    int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                    int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                    if (height == 0 || width == 0)
                    {
                        resizer = new RectangleResizer(490, 750);
                    }
                    else
                    {
                        resizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception ex) { resizer = new RectangleResizer(490, 750); }
                // Each form load sets isInitResizing back to true, and the next OnFormResizeAfter
                // clears it.
                isInitResizing = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Before the list opens, its UID is chosen from the U_ObjType currently on the form.
            // The document is loaded only to read that field.
            if (itemEvent.ItemUID == "GRecTbx")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var document = (CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                    (document as UIUDOBean).LoadFromForm(form);
                    SetChooseFromListInspectedDocument(form, document.U_ObjType);
                    // Freeze(false) runs in finally, so the form is unfrozen even if loading or
                    // switching throws; the error is reported.
                }
                catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, true, ex); }
                finally { form.Freeze(false); Memory.ReleaseComObject(form); }
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Before the link is pressed, its target object is set from U_ObjType. For example,
            // "20" makes it open a goods receipt PO.
            if (itemEvent.ItemUID == "GRCodLnk")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var document = (CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspection);
                    (document as UIUDOBean).LoadFromForm(form);
                    SetLinkObjectTransactionDocument(form, document.U_ObjType);
                }
                catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, true, ex); }
                finally { form.Freeze(false); Memory.ReleaseComObject(form); }
            }
        }

        /// <summary>
        /// On activation, an empty series or document type is set to its first entry. GRecTbx gets
        /// focus only when the document type had to be defaulted, and otherwise docnum stays null.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            ComboBox cb = null, series = null;
            EditText docnum = null;
            try
            {
                form.Freeze(true);

                series = (ComboBox)form.Items.Item("SeriesCmb").Specific;
                if (String.IsNullOrWhiteSpace(series.Value))
                {
                    series.Select(0, BoSearchKey.psk_Index);
                }

                cb = (ComboBox)form.Items.Item("DocTypCmb").Specific;
                if (String.IsNullOrWhiteSpace(cb.Value))
                {
                    cb.Select(0, BoSearchKey.psk_Index);

                    docnum = (EditText)form.Items.Item("GRecTbx").Specific;
                    docnum.Active = true;
                }
            }
            catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, true, ex); }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(docnum);
                Memory.ReleaseComObject(cb);
                Memory.ReleaseComObject(series);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The flag is cleared for every resize event that reaches this handler, before the
                // form type is checked.
                isInitResizing = false;

                if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                {
                    // The form is fetched again by UID from the application; the first wrapper is
                    // released here and the new one in finally.
                    var original = form;
                    form = application.Forms.Item(itemEvent.FormUID);
                    Memory.ReleaseComObject(original);
                    try
                    {
                        // Only visible forms are resized, and any exception from Resize is
                        // swallowed without being reported.
                        if (form.VisibleEx)
                            formresizer.Resize(ref form);
                    }
                    catch { }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// This returns true only for the vehicle inspection form type, so the handlers above run
        /// only for that form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                return true;

            return false;
        }

        /// <summary>
        /// "20" selects CFL_GRPDoc and "15" selects CFL_DlvDoc. Any other value leaves GRecTbx's
        /// current list UID in place.
        /// </summary>
        internal static void SetChooseFromListInspectedDocument(Form form, String objectType)
        {
            try
            {
                var editText = form.Items.Item("GRecTbx").Specific as EditText;
                switch (objectType)
                {
                    case "20":
                        editText.ChooseFromListUID = "CFL_GRPDoc";
                        break;

                    case "15":
                        editText.ChooseFromListUID = "CFL_DlvDoc";
                        break;

                    default: break;
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// This uses the same codes as SetChooseFromListInspectedDocument. "20" links to goods
        /// receipt PO and "15" to delivery notes, and any other value keeps the previous target.
        /// </summary>
        internal static void SetLinkObjectTransactionDocument(Form form, String objectType)
        {
            try
            {
                var linkedButton = form.Items.Item("GRCodLnk").Specific as LinkedButton;

                switch (objectType)
                {
                    case "20":
                        linkedButton.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_GoodsReceiptPO;
                        break;

                    case "15":
                        linkedButton.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_DeliveryNotes;
                        break;

                    default: break;
                }
            }
            catch { throw; }
        }
    }
}
