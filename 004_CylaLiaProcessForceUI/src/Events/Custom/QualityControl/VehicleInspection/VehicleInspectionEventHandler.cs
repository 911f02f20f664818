/*
 * Handles UI events of the vehicle inspection form through the SAPbouiCOM API. Most handlers
 * create an empty IVehicleInspection document from the factory, fill it from the form with
 * LoadFromForm, read or change its fields, and, where they change something, write it back with
 * LoadToForm; the form's data is the only state they share. The object type on the form, "15" or
 * "20", decides which choose-from-list the source document field opens and which object its link
 * button opens. Resizing uses formresizer, built in the constructor, and resizer, built when the
 * form loads, with isInitResizing set true on load and cleared on resize.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    /// <summary>
    /// The same form type string is checked in HandleEvent, so both must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInsp")]
    internal class VehicleInspectionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starting size 490 by 750 is used as both default and current size, and matches the
        /// fallback used in OnFormLoadAfter.
        /// </summary>
        public VehicleInspectionEventHandler()
        {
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
        /// formresizer reads the form XML under the process working directory; the item list is
        /// passed empty, with capacity 1 but no entries.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            System.Collections.Generic.List<IItemResizeInfo> items = new System.Collections.Generic.List<IItemResizeInfo>(1);
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\VehicleInspection\\DORBEFEN_VehicleInspectionForm.xml", items);
        }


        /// <summary>
        /// Copies the first selected row's DocNum and DocDate into U_GRCode and U_Created; any
        /// further selected rows are ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                ChooseFromListEvent oCFLEvent = (ChooseFromListEvent)itemEvent.CFL_Event;

                // A cancelled choice gives no rows, and returning here keeps the existing
                // reference unchanged.
                if (oCFLEvent.SelectedObjects == null || oCFLEvent.SelectedObjects.Rows.Count <= 0)
                    return;
                // Only the two source-document lists that SetChooseFromListInspectedDocument can
                // assign are handled; other lists on the form are ignored.
                if (oCFLEvent.ChooseFromListUID != "CFL_GRPDoc" && oCFLEvent.ChooseFromListUID != "CFL_DlvDoc")
                    return;


                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                // The document starts empty and is filled from the form, so fields this handler
                // does not touch go back to the form unchanged through LoadToForm.
                var documentProcess =
                    CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",
                        CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OVehicleInspection) as
                        IVehicleInspection;


                (documentProcess as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(
                    oForm); //Binding all values from the Form object.


                // In find mode the selection is not copied, but LoadToForm still runs and writes
                // back the values just read.
                if (oForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    documentProcess.U_GRCode = oCFLEvent.SelectedObjects.GetValue("DocNum", 0).ToString();
                    // DateTime.Parse uses the current culture; text that does not parse throws,
                    // which skips LoadToForm and is reported in the catch below.
                    documentProcess.U_Created = DateTime.Parse(oCFLEvent.SelectedObjects.GetValue("DocDate", 0).ToString());
                    documentProcess.SetDefaultSeries();
                }

                (documentProcess as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(
                    oForm);

                // Any mode other than add or find is forced to update mode, which also moves an ok-mode
                // form to update so the new source reference can be saved.
                if (oForm.Mode != BoFormMode.fm_ADD_MODE && oForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception filterEx)
            {
                // The message is registered together with the exception; steps after the failing
                // one are not run.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(filterEx.Message, true, filterEx);
            }
        }

        /// <summary>
        /// Two combos are handled: SeriesCmb fills DocNumTbx with the next number of the chosen
        /// series, and DocTypCmb clears the source document code; neither acts in find mode.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            try
            {

                if (itemEvent.ItemUID == "SeriesCmb" && oForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        // Freeze sits inside try so the finally below always unfreezes, even when
                        // loading or numbering throws.
                        oForm.Freeze(true);
                        IVehicleInspection documentProcess =
                            UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OVehicleInspection) as
                            IVehicleInspection;

                        (documentProcess as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(
                            oForm); //Binding all values from the Form object.
                        var edit = oForm.Items.Item("DocNumTbx").Specific as EditText;
                        // Series is read from the document after LoadFromForm, so the lookup uses
                        // the series value now on the form.
                        var nextNumber =
                            DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp",
                                documentProcess.Series);
                        edit.Value = nextNumber.ToString();
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }

                if (itemEvent.ItemUID == "DocTypCmb" && oForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        oForm.Freeze(true);
                        IVehicleInspection documentProcess =
                            UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OVehicleInspection) as
                            IVehicleInspection;

                        (documentProcess as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(
                            oForm); //Binding all values from the Form object.
                        // The old code was picked from the list of the previous document type, so
                        // it is cleared once the type changes.
                        documentProcess.U_GRCode = "";

                        (documentProcess as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(
                            oForm);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }

            }
            finally
            {
                // The form is released once, after either branch has run.
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Reads the default height and width from the form XML under the key prefix
        /// "DORBEFEN_VehInsp_", falling back to 490 by 750.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(System.Environment.CurrentDirectory,
                    "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(System.Environment.CurrentDirectory,
                    "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                // A zero in either value discards both; for example, height 0 and width 800 gives
                // a resizer of 490 by 750.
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
                // Any failure while reading the XML, such as a missing file, also falls back to
                // 490 by 750.
                resizer = new RectangleResizer(490, 750);
            }
            // Set true again on every load; OnFormResizeAfter clears it.
            isInitResizing = true;
        }

        /// <summary>
        /// Runs before the list opens on GRecTbx, so the field gets the list that matches the
        /// current object type first.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRecTbx")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    IVehicleInspection documentProcess =
                        UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OVehicleInspection) as
                        IVehicleInspection;

                    (documentProcess as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(
                        oForm); //Binding all values from the Form object.
                    SetChooseFromListInspectedDocument(oForm, documentProcess.U_ObjType);
                    oForm.Freeze(false);
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }
        }
        /// <summary>
        /// Maps "15" to CFL_DlvDoc and "20" to CFL_GRPDoc; any other value, including null, falls
        /// to default and leaves the current list in place.
        /// </summary>
        internal static void SetChooseFromListInspectedDocument(SAPbouiCOM.Form form, string objectType)
        {
            SAPbouiCOM.EditText edit;
            edit = form.Items.Item("GRecTbx").Specific as SAPbouiCOM.EditText;
            switch (objectType)
            {
                case "15":
                    edit.ChooseFromListUID = "CFL_DlvDoc";
                    break;
                case "20":
                    edit.ChooseFromListUID = "CFL_GRPDoc";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps "15" to delivery notes and "20" to goods receipt POs on GRCodLnk; any other value
        /// leaves the linked object as it was.
        /// </summary>
        internal static void SetLinkObjectTransactionDocument(SAPbouiCOM.Form form, string objectType)
        {
            var linkedButton = form.Items.Item("GRCodLnk").Specific as SAPbouiCOM.LinkedButton;
            switch (objectType)
            {
                case "15":
                    linkedButton.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_DeliveryNotes;
                    break;
                case "20":
                    linkedButton.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_GoodsReceiptPO;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sets the link target from U_ObjType before the press is processed, so the link opens the
        /// object type that matches the stored code.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "GRCodLnk")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    IVehicleInspection documentProcess =
                        UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OVehicleInspection) as
                        IVehicleInspection;

                    (documentProcess as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(
                        oForm); //Binding all values from the Form object.
                    SetLinkObjectTransactionDocument(oForm, documentProcess.U_ObjType);
                    oForm.Freeze(false);
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }
        }

        /// <summary>
        /// When the form is activated, empty series and document type combos are set to their first
        /// entry, and GRecTbx is focused if the document type was empty.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            SAPbouiCOM.ComboBox cmb_doctype = null, cmb_series = null;
            SAPbouiCOM.EditText gr_edt = null;

            try
            {
                oForm.Freeze(true);
                cmb_series = (SAPbouiCOM.ComboBox)oForm.Items.Item("SeriesCmb").Specific;

                if (String.IsNullOrWhiteSpace(cmb_series.Value))
                {
                    // psk_Index with 0 selects the first valid value by position, whatever its
                    // key.
                    cmb_series.Select(0, BoSearchKey.psk_Index);
                }

                cmb_doctype = (SAPbouiCOM.ComboBox)oForm.Items.Item("DocTypCmb").Specific;

                if (String.IsNullOrWhiteSpace(cmb_doctype.Value))
                {
                    cmb_doctype.Select(0, BoSearchKey.psk_Index);
                    // gr_edt stays null when the document type already had a value.
                    gr_edt = (SAPbouiCOM.EditText)oForm.Items.Item("GRecTbx").Specific;
                    gr_edt.Active = true;
                }

                oForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Freeze(false) is not in the finally, so it is repeated here to unfreeze after an
                // error.
                oForm.Freeze(false);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Each object fetched above is released here, the form last.
                Memory.ReleaseComObject(gr_edt);
                Memory.ReleaseComObject(cmb_doctype);
                Memory.ReleaseComObject(cmb_series);
                Memory.ReleaseComObject(oForm);
            }
        }
        /// <summary>
        /// Clears isInitResizing, then, only for this form type, fetches the form again by its UID
        /// and resizes it with formresizer while it is visible; errors from the resize are
        /// swallowed.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            try
            {
                isInitResizing = false;
                if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                {
                    oForm = this.application.Forms.Item(itemEvent.FormUID);
                    try
                    {
                        if (oForm.VisibleEx)
                        {
                            this.formresizer.Resize(ref oForm);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// The result is true only when the event's extended form type equals "DORBEFEN_VehInsp".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_VehInsp");
        }
    }
}
