/*
 * Handles item events for the form type "DORBEFEN_NcmrTrans". Link buttons and matrix link arrows
 * open related master-data or document forms, and attachment buttons and double-clicks browse,
 * show or delete attachment rows. Combo, validate and choose-from-list events push defaults and
 * selections back into the form. Nearly every handler follows the same pattern: build an NCMR
 * transaction document through the UDO factory, fill it with LoadFromForm, change it, write it
 * back with LoadToForm, and release the form COM object in a finally block. The
 * isDisplayAttachment field and the static NcmrTransactionForm.IsFileDialogDisplayed flag carry
 * state between separate events.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.NcmrTransaction;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_NcmrTrans")]
    partial class NcmrTransactionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills validatingControls with the item UIDs whose change lets OnValidateAfter refresh
        /// the document defaults: the status combo, the creator text box, and the defect, reason
        /// and attachment matrices.
        /// </summary>
        public NcmrTransactionEventHandler()
        {
            validatingControls = new List<string>(1);

            validatingControls.Add("StatusCmb");
            validatingControls.Add("NcCrtrTbx");
            validatingControls.Add("NTrDefMtx");
            validatingControls.Add("NTrRsnMtx");
            validatingControls.Add("NTrAttMtx");
        }

        /// <summary>
        /// Runs before the client handles a press, matching the pressed item by UID. Branches that
        /// call SetBubbleEvent(false) cancel the client's own handling so that this code's
        /// navigation replaces it. Items not listed pass through unchanged, apart from the
        /// attachment matrix guard.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Presses on the attachment matrix are cancelled while isDisplayAttachment is
                // false. AttDspBtn sets the flag to true just before clicking a cell itself, and
                // AttBrwBtn sets it back to false.
                if (itemEvent.ItemUID == "NTrAttMtx" && !isDisplayAttachment) { SetBubbleEvent(false); }
                if (itemEvent.ItemUID == "NcInspLnk")
                {
                    try
                    {
                        // Loads the form into a fresh document object so that DocEntry and other
                        // header values can be read as typed properties instead of from form
                        // items.
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);
                        // Bubbling is turned off before the lookup, so the default link behaviour
                        // stays suppressed even when no inspector is found.
                        SetBubbleEvent(false);

                        // GetNcmrInspectorTableCode returns an empty string when its query finds
                        // no row, and then no form is opened.
                        string NcmrInspectorTableCode = GetNcmrInspectorTableCode(ncmr.DocEntry);
                        if (!string.IsNullOrEmpty(NcmrInspectorTableCode))
                        {
                            // The inspector master-data form is opened by the table's Code key,
                            // not by the inspector code shown on this form.
                            FormOpener.OpenMasterDataForm("DORBEFEN_4", NcmrInspectorTableCode, API.Core.ObjectTypes.NcmrInspector, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if (itemEvent.ItemUID == "NcCrtrLnk")
                {
                    try
                    {
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);
                        SetBubbleEvent(false);

                        // Looks up the creator's inspector code in the U_InsCode column of
                        // @DORBEFEN_OINN and returns that row's Code, which is the key the
                        // inspector form is opened with. An empty result opens nothing.
                        string InspCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OINN", "Code", "U_InsCode", ncmr.U_NcmrCrtCode);
                        if (!string.IsNullOrEmpty(InspCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_4", InspCode, API.Core.ObjectTypes.NcmrInspector, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if (itemEvent.ItemUID == "QcTsNoLnk")
                {
                    try
                    {
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);
                        SetBubbleEvent(false);

                        // A test number of zero or less counts as no linked quality control test,
                        // so no form opens.
                        if (ncmr.U_QcTestNo > 0)
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_OQCT", ncmr.U_QcTestNo.ToString(), API.Core.ObjectTypes.QualityControl);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if (itemEvent.ItemUID == "ComplNoLnk")
                {
                    try
                    {
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);
                        SetBubbleEvent(false);

                        // The complaint's DocEntry is found from this NCMR's DocEntry and returned
                        // as a string, or as an empty string when there is no match.
                        string complaintDocId = GetQualityControlComplaintDocumentId(ncmr.DocEntry);
                        if (!string.IsNullOrEmpty(complaintDocId))
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_CPL", complaintDocId, API.Core.ObjectTypes.ComplaintCustomer);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if (itemEvent.ItemUID == "AttBrwBtn")
                {
                    try
                    {
                        // The document is loaded only to read how many attachment lines it holds.
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);
                        Matrix matrix = form.Items.Item("NTrAttMtx").Specific as Matrix;
                        // Clearing the flag first keeps the matrix press guard active during the
                        // simulated double-click below.
                        isDisplayAttachment = false;
                        // Attachments.Count is used as a 1-based row index, so with three
                        // attachment lines focus and the double-click go to matrix row 3, column
                        // 5. The double-click then reaches OnDoubleClickBefore and
                        // OnDoubleClickAfter, which act only when the column UID is fpathCol.
                        matrix.SetCellFocus(ncmr.Attachments.Count, 5);
                        matrix.Columns.Item(5).Cells.Item(ncmr.Attachments.Count).Click(BoCellClickType.ct_Double, 0);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if (itemEvent.ItemUID == "AttDspBtn")
                {
                    try
                    {
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);

                        // GetSelectedRow returns the 1-based index of the first selected row, or
                        // -1 when no row is selected.
                        int row = GetSelectedRow(form, "NTrAttMtx");
                        if (row != -1)
                        {
                            if ((row - 1) < ncmr.Attachments.Count)
                            {
                                ncmr.Attachments.SetCurrentLine(row - 1);

                                // Only a line that has a stored full path can be displayed.
                                if (!string.IsNullOrEmpty(ncmr.Attachments.U_FullPath))
                                {
                                    // Setting the flag lets the programmatic click on column 5 of
                                    // the same row pass the matrix guard at the top of this
                                    // method.
                                    isDisplayAttachment = true;
                                    (form.Items.Item("NTrAttMtx").Specific as Matrix).Columns.Item(5).Cells.Item(row).Click();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if (itemEvent.ItemUID == "AttDelBtn")
                {
                    try
                    {
                        // Freezing stops repainting while the line is removed and the matrix is
                        // rebuilt. The finally block unfreezes the form even when a step throws.
                        form.Freeze(true);

                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        // Every handler here that later writes back with LoadToForm loads with the
                        // extra true argument. The handlers that only read the document leave it
                        // out.
                        ncmr.LoadFromForm(form, true);

                        int row = GetSelectedRow(form, "NTrAttMtx");
                        if (row != -1)
                        {
                            if ((row - 1) < ncmr.Attachments.Count)
                            {
                                ncmr.Attachments.SetCurrentLine(row - 1);

                                if (!string.IsNullOrEmpty(ncmr.Attachments.U_FullPath))
                                {
                                    // Removes the line at its 0-based position. LoadToForm then
                                    // refills the matrix, so the deleted row disappears from the
                                    // form.
                                    ncmr.Attachments.DelRowAtPos(row - 1);
                                    ncmr.LoadToForm(form);

                                    // Only a removed row switches the form to update mode; add
                                    // mode is kept so that a new document is still added.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The outer finally releases the form's COM reference whichever branch ran,
                // including branches whose errors were caught and registered.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs before the client handles a double-click on the file-path column of the attachment
        /// matrix. If the clicked line already has a path, the form is refilled from the document
        /// and the method returns without setting the flag. Otherwise IsFileDialogDisplayed is set,
        /// which tells OnDoubleClickAfter that an empty row was opened for a file choice.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "NTrAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                    ncmr.LoadFromForm(form, true);
                    // itemEvent.Row is 1-based, so subtracting one selects the matching document
                    // line.
                    ncmr.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(ncmr.Attachments.U_FullPath))
                    {
                        ncmr.LoadToForm(form);
                        // The finally block still runs after this return, so the form is unfrozen
                        // and released on both paths.
                        return;
                    }
                    // The flag is static on NcmrTransactionForm because it must survive from this
                    // before-event to the separate after-event call.
                    NcmrTransactionForm.IsFileDialogDisplayed = true;
                }
                finally
                {
                    form.Freeze(false);

                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Replaces the default link-arrow behaviour on the defect and reason matrices with opening
        /// the matching master-data form. Bubbling is cancelled for any column of these two
        /// matrices, but only the code columns open a form.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "NTrDefMtx")
                {
                    try
                    {
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);
                        // Moves the document's current defect line to the clicked row (1-based row
                        // minus one) so that U_DefCode reads that row's value.
                        ncmr.Defects.SetCurrentLine(itemEvent.Row - 1);

                        SetBubbleEvent(false);

                        if (itemEvent.ColUID == "defCodCol")
                        {
                            // Translates the line's defect code into the Code key of
                            // @DORBEFEN_ODEF by matching its U_DefCode column. An empty result
                            // opens nothing.
                            string defectCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ODEF", "Code", "U_DefCode", ncmr.Defects.U_DefCode);
                            if (!string.IsNullOrEmpty(defectCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_42", defectCode, API.Core.ObjectTypes.Defect, false);
                            }
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if (itemEvent.ItemUID == "NTrRsnMtx")
                {
                    try
                    {
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);
                        // Selects the reason line for the clicked row in the same 1-based to
                        // 0-based way.
                        ncmr.Reasons.SetCurrentLine(itemEvent.Row - 1);

                        SetBubbleEvent(false);

                        if (itemEvent.ColUID == "rsnCodCol")
                        {
                            // Matches the line's reason code against U_RsnCode in @DORBEFEN_ORNN
                            // and opens the reason master-data form by the returned Code.
                            string reasonCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORNN", "Code", "U_RsnCode", ncmr.Reasons.U_NcmrRsnCode);
                            if (!string.IsNullOrEmpty(reasonCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_CRS", reasonCode, API.Core.ObjectTypes.NcmrReason, false);
                            }
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Uses the form's "Load" user data source as a countdown of matrix loads to suppress. Each
        /// suppressed load cancels the event and decrements the counter, so a value of 2 blocks the
        /// next two loads and lets later ones through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Convert.ToInt32 throws on a value that is not an integer, such as an empty
                // string. The catch below then ends the method without cancelling the load.
                int loaded = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loaded > 0)
                {
                    SetBubbleEvent(false);
                    // User data source values are strings, so the decremented counter is written
                    // back as text.
                    form.DataSources.UserDataSources.Item("Load").Value = (loaded - 1).ToString();
                }
                return;
            }
            catch (Exception)
            {
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Tab switching happens in the after-event, once the client has processed the press on the
        /// folder item.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchFolder(itemEvent);
        }

        /// <summary>
        /// After a combo selection, the status combo decides which of the four date fields can be
        /// edited, and the series combo fills in the document number for the chosen series.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "StatusCmb")
                {
                    try
                    {
                        form.Freeze(true);
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);

                        // Exactly one of the creation, start, on-hold and closed date boxes is
                        // enabled, matching the status code. For example, "OH" enables only
                        // OnHDatTbx. Any other status value leaves the enabled states as they
                        // were.
                        switch (ncmr.U_Status)
                        {
                            case "CR":
                                {
                                    form.Items.Item("CrtDatTbx").Enabled = true;
                                    form.Items.Item("StrDatTbx").Enabled = false;
                                    form.Items.Item("OnHDatTbx").Enabled = false;
                                    form.Items.Item("CldDatTbx").Enabled = false;
                                }
                                break;
                            case "ST":
                                {
                                    form.Items.Item("CrtDatTbx").Enabled = false;
                                    form.Items.Item("StrDatTbx").Enabled = true;
                                    form.Items.Item("OnHDatTbx").Enabled = false;
                                    form.Items.Item("CldDatTbx").Enabled = false;
                                }
                                break;
                            case "OH":
                                {
                                    form.Items.Item("CrtDatTbx").Enabled = false;
                                    form.Items.Item("StrDatTbx").Enabled = false;
                                    form.Items.Item("OnHDatTbx").Enabled = true;
                                    form.Items.Item("CldDatTbx").Enabled = false;
                                }
                                break;
                            case "CL":
                                {
                                    form.Items.Item("CrtDatTbx").Enabled = false;
                                    form.Items.Item("StrDatTbx").Enabled = false;
                                    form.Items.Item("OnHDatTbx").Enabled = false;
                                    form.Items.Item("CldDatTbx").Enabled = true;
                                }
                                break;
                        }
                        return;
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
                else if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        // The branch condition skips this work in find mode, so no number is
                        // filled in while the form is used for searching.
                        form.Freeze(true);
                        API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                        ncmr.LoadFromForm(form);

                        EditText seriesTbx = form.Items.Item("SeriesTbx").Specific as EditText;

                        // Asks DocumentSeriesTools for the next number of the selected series for
                        // this object type and shows it in SeriesTbx.
                        int number = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_NcmrTrans", ncmr.Series);
                        seriesTbx.Value = number.ToString();

                        return;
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
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Completes the double-click on the file-path column. When the before-handler flagged the
        /// row, the flag is cleared and, if a path is stored on that line, the path is written
        /// again and the form goes to update mode. Otherwise only the current line is moved. In
        /// both cases the document is written back to the form.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "NTrAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                    ncmr.LoadFromForm(form, true);

                    if (NcmrTransactionForm.IsFileDialogDisplayed)
                    {
                        // Clearing the flag here means each before-event flag is consumed by
                        // exactly one after-event.
                        NcmrTransactionForm.IsFileDialogDisplayed = false;
                        ncmr.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(ncmr.Attachments.U_FullPath))
                        {
                            // The path is set to empty and then back to the value just read, so
                            // the line ends with the same path after passing through its setter
                            // twice.
                            string value = ncmr.Attachments.U_FullPath;
                            ncmr.Attachments.U_FullPath = "";
                            ncmr.Attachments.U_FullPath = value;
                            // Update mode marks the form as changed, so its main button saves the
                            // attachment.
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                    {
                        ncmr.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    }

                    ncmr.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);

                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Fills empty header defaults after a validate: status "CR", purchased items "GR" and
        /// manufactured items "RW", then writes the document back. It runs for a changed control in
        /// validatingControls, and for NcCrtrTbx, StatusCmb and SeriesCmb even when they are
        /// unchanged. Find mode is skipped so that search fields are not filled with defaults.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {

            if ((itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID)) || itemEvent.ItemUID == "NcCrtrTbx" || itemEvent.ItemUID == "StatusCmb" || itemEvent.ItemUID == "SeriesCmb")
            {
                if (form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                    try
                    {
                        form.Freeze(true);
                        ncmr.LoadFromForm(form, true);

                        // Only empty values are replaced, so anything the user has already chosen
                        // is kept.
                        if (string.IsNullOrEmpty(ncmr.U_Status))
                        {
                            ncmr.U_Status = "CR";
                        }
                        if (string.IsNullOrEmpty(ncmr.U_PurItems))
                        {
                            ncmr.U_PurItems = "GR";
                        }
                        if (string.IsNullOrEmpty(ncmr.U_ManItems))
                        {
                            ncmr.U_ManItems = "RW";
                        }

                        ncmr.LoadToForm(form);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // A failure is shown on the status bar and also registered with the
                        // exception handler.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clears static NcmrTransactionForm state when a form closes. The QC-test trigger flag is
        /// reset on any close of this form type, and the closing form's UID is removed from
        /// QcTestFormUniqueIds if it is present.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (NcmrTransactionForm.IsTriggeredByQualityControlTest)
            {
                NcmrTransactionForm.IsTriggeredByQualityControlTest = false;
            }

            if (NcmrTransactionForm.QcTestFormUniqueIds.ContainsKey(itemEvent.FormUID))
            {
                NcmrTransactionForm.QcTestFormUniqueIds.Remove(itemEvent.FormUID);
            }
        }

        /// <summary>
        /// Copies the first selected row of a choose-from-list into the document. For
        /// CFL_NcmrCreatorCode it copies the creator code and table code. For CFL_NcmrReasonCode it
        /// copies the code, table code and name onto the reason line the list was opened from. Only
        /// row 0 is read, so a multi-row selection uses its first row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable valuesTable = cflEvent.SelectedObjects;
            try
            {
                // A null table or a selection with zero rows leaves the form unchanged.
                if (valuesTable != null)
                {
                    DataRows rows = valuesTable.Rows;

                    try
                    {
                        if (rows.Count > 0)
                        {
                            if (cflEvent.ChooseFromListUID == "CFL_NcmrCreatorCode")
                            {
                                API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                                ncmr.LoadFromForm(form, true);

                                // The document keeps two values: the inspector code stored on the
                                // NCMR and the table Code that is used to open the master data.
                                ncmr.U_NcmrCrtCode = valuesTable.GetValue("U_InsCode", 0);
                                ncmr.DS_NcmrCreatorTableCode = valuesTable.GetValue("Code", 0);
                                // Once the creator changes, SetDefaultSeries picks the series
                                // again before the form is refilled.
                                ncmr.SetDefaultSeries();

                                ncmr.LoadToForm(form);

                                // In add mode the form is left in add mode so that the new
                                // document is still added. Any other mode becomes update mode.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (cflEvent.ChooseFromListUID == "CFL_NcmrReasonCode")
                            {
                                API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.NcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                                ncmr.LoadFromForm(form, true);
                                // itemEvent.Row is the 1-based matrix row the list was opened
                                // from, so the matching 0-based reason line receives the values.
                                ncmr.Reasons.SetCurrentLine(itemEvent.Row - 1);

                                ncmr.Reasons.U_NcmrRsnCode = valuesTable.GetValue("U_RsnCode", 0);
                                ncmr.Reasons.DS_NcmrReasonTableCode = valuesTable.GetValue("Code", 0);
                                ncmr.Reasons.DS_NcmrReasonName = valuesTable.GetValue("U_RsnName", 0);

                                ncmr.LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The rows wrapper is released in its own finally block, before the table,
                        // event and form are released in the outer one.
                        Memory.ReleaseComObject(rows);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(valuesTable);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Accepts only events from forms of type DORBEFEN_NcmrTrans, so the other handlers in this
        /// class never see other forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_NcmrTrans";
        }

        /// <summary>
        /// Maps each tab item to pane level 1 to 4. Form settings are enabled only on the Detail
        /// and Attach tabs, with MatrixUID set to the defect or attachment matrix, so the settings
        /// act on the matrix shown on that pane.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DetailTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "NTrDefMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "ActionTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "NotesTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "AttachTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "NTrAttMtx";
                    form.PaneLevel = 4;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Moves the given item to the left and top position passed in, and releases the Item COM
        /// wrapper afterwards.
        /// </summary>
        private void SetItemCoordinates(Form form, string itemUid, int left, int top)
        {
            SAPbouiCOM.Item item = form.Items.Item(itemUid);
            try
            {
                item.Left = left;
                item.Top = top;
            }
            finally
            {
                Memory.ReleaseComObject(item);
            }
        }

        /// <summary>
        /// Scans rows 1 to RowCount and returns the first selected row. It returns -1 when no row
        /// is selected or when the matrix has no rows.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            Matrix matrix = form.Items.Item(matrixUid).Specific;
            int result = -1;

            for (int i = 1; i <= matrix.RowCount; i++)
            {
                if (matrix.IsRowSelected(i))
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the inspector table code linked to the NCMR document, or an empty string when
        /// the query returns no row. The using block disposes the recordset on both paths.
        /// </summary>
        private string GetNcmrInspectorTableCode(int docId)
        {
            using (CTRecordset rs = new QualityControlBaseQueries().GetNcmrTransactionInspectorTableCode("", docId))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                else
                {
                    return rs.Fields.Item("NcmrInspectorTableCode").Value;
                }
            }
        }

        /// <summary>
        /// Returns the linked complaint's DocEntry converted to a string, or an empty string when
        /// the query returns no row.
        /// </summary>
        private string GetQualityControlComplaintDocumentId(int docId)
        {
            using (CTRecordset rs = new QualityControlBaseQueries().GetQualityControlComplaintDocEntry("", docId))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                else
                {
                    return rs.Fields.Item("ComplaintDocEntry").Value.ToString();
                }
            }
        }
    }
}
