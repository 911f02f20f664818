/*
 * Handles SAP Business One UI item events for forms of type DORBEFEN_VehInsp, an inspection
 * document tied to a delivery or goods-receipt document. Each handler creates a new
 * IVehicleInspection through UdoFactoryClass, fills it from the form with LoadFromForm, may change
 * fields, and writes it back with LoadToForm, so the form itself is the only state carried between
 * events. The document type in U_ObjType decides which choose-from-list the source-document field
 * opens and which object its link button opens; two static helpers at the end of the file set
 * these. The constructor and OnFormLoadAfter prepare sizing data that OnFormResizeAfter later
 * uses, and COM objects taken from the form are released in finally blocks.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using ChooseFromListEvent = SAPbouiCOM.ChooseFromListEvent;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_VehInsp")]
    partial class VehicleInspectionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with a 490 x 750 default size, the same size OnFormLoadAfter falls back to, and
        /// builds formresizer last because it needs the form XML on disk.
        /// </summary>
        public VehicleInspectionEventHandler()
        {
            // Stays true until OnFormResizeAfter clears it on the first resize; OnFormLoadAfter
            // sets it back to true.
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
        ///     Inicjuje informację o zasobach formularza, w celu jego skalowania.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The list is passed to FormResizeInfo empty; the capacity of 1 only reserves
                // space.
                List<IItemResizeInfo> itemsResizeInfo = new List<IItemResizeInfo>(1);
                // The XML path is relative to Environment.CurrentDirectory, so the file must exist
                // under the working directory; any exception is rethrown, which makes the
                // constructor fail.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\VehicleInspection\DORBEFEN_VehicleInspectionForm.xml", itemsResizeInfo);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #region EventHandlers
        /// <summary>
        /// After a choice on the delivery or goods-receipt list, copies the chosen document's
        /// number and date into the inspection and pushes them back to the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                ChooseFromListEvent cFL_Event = itemEvent.CFL_Event;
                // A cancelled choice has no selected rows, so the form is left untouched.
                if (cFL_Event.SelectedObjects != null && cFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    if (cFL_Event.ChooseFromListUID == "CFL_GRPDoc" || cFL_Event.ChooseFromListUID == "CFL_DlvDoc")
                    {
                        form = itemEvent.CurrentForm;
                        // A new document object is built on each event; the current values come
                        // only from the form.
                        IVehicleInspection generalDocument = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspection) as IVehicleInspection;
                        generalDocument.LoadFromForm(form);
                        // In Find mode the selection is not copied, so search criteria typed by
                        // the user are kept; the form is still reloaded below.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            // Only row 0 is read, so any further selected rows are ignored.
                            // DateTime.Parse uses the current culture; a date it cannot read ends
                            // in the catch below.
                            generalDocument.U_GRCode = cFL_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
                            generalDocument.U_Created = DateTime.Parse(cFL_Event.SelectedObjects.GetValue("DocDate", 0).ToString());
                            generalDocument.SetDefaultSeries();
                        }
                        generalDocument.LoadToForm(form);
                        // A saved form in OK mode is switched to Update so the changed fields get
                        // saved; Add and Find modes stay as they are.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The form is taken before the outer try so the outer finally can release it whatever
        /// branch ran.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // For example, choosing another series makes DocNumTbx show the next number that
                // DocumentSeriesTools returns for DORBEFEN_VehInsp and that series.
                if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        // Each Freeze(true) is paired with Freeze(false) in finally, so the form
                        // is unfrozen even when an error is registered.
                        form.Freeze(true);
                        var generalDocument = (IVehicleInspection)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspection);
                        generalDocument.LoadFromForm(form);
                        SAPbouiCOM.EditText docNumEditText = form.Items.Item("DocNumTbx").Specific as SAPbouiCOM.EditText;
                        docNumEditText.Value = CylaLia.ProcessForce.UI.Events.Helpers.DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_VehInsp", generalDocument.Series).ToString();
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
                // Changing the document type clears U_GRCode, because a document chosen before
                // belongs to the list of the previous type.
                if (itemEvent.ItemUID == "DocTypCmb" && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        form.Freeze(true);
                        var generalDocument = (IVehicleInspection)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspection);
                        generalDocument.LoadFromForm(form);
                        generalDocument.U_GRCode = "";
                        generalDocument.LoadToForm(form);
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Reads the default height and width from the form XML using the DORBEFEN_VehInsp_ prefix;
        /// a zero value or any exception falls back to 490 x 750.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height;
                int width;
                try
                {
                    // This path uses forward slashes, while InitializeFormResizeInfo builds the
                    // same path with backslashes.
                    height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                    width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml"), "DORBEFEN_VehInsp_");
                    if (height == 0 || width == 0)
                    {
                        resizer = new RectangleResizer(490, 750);
                    }
                    else
                        resizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    resizer = new RectangleResizer(490, 750);
                }
                // Sets the flag back to true so the next resize is again the first one.
                isInitResizing = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Before the list opens on GRecTbx, picks the list that matches the document type
        /// currently on the form, so it offers documents of the right kind.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "GRecTbx")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        var generalDocument = (IVehicleInspection)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspection);
                        generalDocument.LoadFromForm(form);
                        // U_ObjType "15" selects CFL_DlvDoc and "20" selects CFL_GRPDoc; for any
                        // other value the field keeps its current list.
                        SetChooseFromListInspectedDocument(form, generalDocument.U_ObjType);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Before the GRCodLnk link button acts, sets which object type it opens, so the link
        /// follows the document type chosen on the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "GRCodLnk")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        var generalDocument = (IVehicleInspection)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspection);
                        generalDocument.LoadFromForm(form);
                        SetLinkObjectTransactionDocument(form, generalDocument.U_ObjType);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// On activation, fills an empty series combo and an empty document-type combo with their
        /// first entries; when the type is defaulted, focus moves to GRecTbx.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                SAPbouiCOM.ComboBox docTypeCombo = null;
                SAPbouiCOM.ComboBox seriesCombo = null;
                SAPbouiCOM.EditText docNumEditText = null;
                try
                {
                    form.Freeze(true);

                    seriesCombo = form.Items.Item("SeriesCmb").Specific;
                    if (string.IsNullOrWhiteSpace(seriesCombo.Value))
                    {
                        // The value at index 0 is selected, so an empty series combo takes its
                        // first series.
                        seriesCombo.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
                    }

                    docTypeCombo = (SAPbouiCOM.ComboBox)form.Items.Item("DocTypCmb").Specific;
                    if (string.IsNullOrWhiteSpace(docTypeCombo.Value))
                    {
                        docTypeCombo.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);

                        // Uses GRecTbx, the source-document field, not DocNumTbx.
                        docNumEditText = (SAPbouiCOM.EditText)form.Items.Item("GRecTbx").Specific;
                        docNumEditText.Active = true;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // docNumEditText stays null when the document type already had a value.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docNumEditText);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docTypeCombo);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesCombo);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Clears isInitResizing, then reads the form again by its UID from application.Forms and
        /// resizes it only when it is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    isInitResizing = false;
                    if (itemEvent.FormTypeEx == "DORBEFEN_VehInsp")
                    {
                        // The event's form reference is released before the variable is replaced,
                        // so only the reloaded form is released in finally.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                        form = application.Forms.Item(itemEvent.FormUID);
                        try
                        {
                            if (form.VisibleEx)
                            {
                                formresizer.Resize(ref form);
                            }
                        }
                        catch {}
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This handler only takes events from forms of type DORBEFEN_VehInsp.
                return itemEvent.FormTypeEx == "DORBEFEN_VehInsp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region Utils
        /// <summary>
        /// Ustawia CFL w polu z dokumentem sprawdzanym.
        /// </summary>
        internal static void SetChooseFromListInspectedDocument(SAPbouiCOM.Form form, string objectType)
        {
            // Maps the object type code to the matching choose-from-list on GRecTbx.
            try
            {
                SAPbouiCOM.EditText depWhsEditText = form.Items.Item("GRecTbx").Specific as SAPbouiCOM.EditText;
                // The codes follow the pairing used in SetLinkObjectTransactionDocument: "15" is
                // delivery and "20" is goods receipt PO.
                switch (objectType)
                {
                    case "15":
                        {
                            depWhsEditText.ChooseFromListUID = "CFL_DlvDoc";
                            break;
                        }
                    case "20":
                        {
                            depWhsEditText.ChooseFromListUID = "CFL_GRPDoc";
                            break;
                        }
                    default:
                        break;
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Ustawia obiekt powiązany przycisku łącza do dokumentu źródłowego/transakcyjnego.
        /// </summary>
        internal static void SetLinkObjectTransactionDocument(SAPbouiCOM.Form form, string objectType)
        {
            try
            {
                // Sets the object type the link button opens, using the same codes as
                // SetChooseFromListInspectedDocument.
                SAPbouiCOM.LinkedButton linkedObject = form.Items.Item("GRCodLnk").Specific as SAPbouiCOM.LinkedButton;
                switch (objectType)
                {
                    case "15":
                        {
                            // "15" opens delivery notes.
                            linkedObject.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_DeliveryNotes;
                            break;
                        }
                    case "20":
                        {
                            // "20" opens goods receipt POs.
                            linkedObject.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_GoodsReceiptPO;
                            break;
                        }
                    // Other codes leave the linked object as it was.
                    default:
                        break;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
