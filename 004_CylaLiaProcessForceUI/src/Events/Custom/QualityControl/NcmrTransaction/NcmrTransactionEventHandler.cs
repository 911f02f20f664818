/*
 * Handles item events for the NCMR transaction form and ties its controls to an INcmrTransaction
 * document. Most handlers build an empty document, fill it with LoadFromForm, then read its fields
 * or change them and write them back with LoadToForm. Link buttons and matrix link columns look up
 * a table code or document entry by query, cancel the default event with SetBubbleEvent(false),
 * and open the related master data or document form. Attachment actions go to the Attachments
 * helpers, and the two double-click phases pass a file-dialog flag through static state on
 * NcmrTransactionForm. Each handler that reads CurrentForm releases that COM object in a finally
 * block.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.NcmrTransaction;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.Core.UI.Tools;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Helpers.Alerts;
using System.Linq;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    /// <summary>
    /// Subscribes this handler to item events of the "DORBEFEN_NcmrTrans" form type. HandleEvent
    /// repeats the same check against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the item UIDs whose changes OnValidateAfter reacts to, and only when the event
        /// reports ItemChanged; SeriesCmb is not in the list and is matched separately there.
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

        //REGION ItemEvents

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is a COM object taken from the event and released in the outer finally,
            // whichever case runs or fails.
            Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "NcInspLnk":
                        try
                        {
                            // The document starts empty and takes its values, including DocEntry,
                            // from the form through LoadFromForm.
                            INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                            (document as UIUDOBean).LoadFromForm(form);
                            // The default link action is cancelled before the lookup, so it stays
                            // cancelled even when no code is found or the lookup throws.
                            SetBubbleEvent(false);
                            // Gets the inspector's table Code by querying with this document's
                            // DocEntry; an empty string means no row matched, and then no form
                            // opens.
                            string inspectorTableCode = GetNcmrInspectorTableCode(document.DocEntry);
                            if (!string.IsNullOrEmpty(inspectorTableCode))
                            {
                                // Master data forms are keyed by the table's Code column, not by
                                // the inspector code shown on the form.
                                FormOpener.OpenMasterDataForm("DORBEFEN_4", inspectorTableCode, ObjectTypes.NcmrInspector, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        break;
                    case "NcCrtrLnk":
                        try
                        {
                            INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                            (document as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);
                            // The creator is looked up in the same inspector table: the row whose
                            // U_InsCode equals U_NcmrCrtCode gives the Code, so both links open
                            // the NcmrInspector form type.
                            String creatorTableCode = QueryManager.ExecuteSimpleQuery<String>(null, "@DORBEFEN_OINN", "Code", "U_InsCode", document.U_NcmrCrtCode);
                            if (!string.IsNullOrEmpty(creatorTableCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_4", creatorTableCode, ObjectTypes.NcmrInspector, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        break;
                    case "QcTsNoLnk":
                        try
                        {
                            INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                            (document as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);
                            // A test number of zero or less means no QC test is linked, so the
                            // press is cancelled and nothing opens.
                            if (document.U_QcTestNo > 0)
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_OQCT", document.U_QcTestNo.ToString(), ObjectTypes.QualityControlTest);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        break;
                    case "ComplNoLnk":
                        try
                        {
                            INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                            (document as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);
                            // Gets the complaint document entry by querying with this DocEntry; an
                            // empty string means no complaint is linked.
                            string ComplaintDocEntry = GetQualityControlComplaintDocumentId(document.DocEntry);
                            if (!string.IsNullOrEmpty(ComplaintDocEntry))
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_CPL", ComplaintDocEntry, ObjectTypes.QualityControlComplaint);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        break;
                    case "NTrAttMtx":
                        // The press is cancelled only when the helper reports a click in one of
                        // the two path columns; presses in other cells keep their default
                        // behaviour.
                        if (Attachments.AttachmentsMatrixPathColumnsClicked("NTrAttMtx", new List<string> { "attPthCol", "fpathCol" }, itemEvent))
                        {
                            SetBubbleEvent(false);
                        }
                        break;
                    case "AttBrwBtn":
                        // The browse, display and delete buttons all work on NTrAttMtx, and the
                        // first two take fpathCol as the file path column; none of them cancels
                        // the event.
                        Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm, "NTrAttMtx", "fpathCol", ObjectTypes.NcmrTransaction);
                        break;
                    case "AttDspBtn":
                        Attachments.DisplayAttachmentFile(itemEvent.CurrentForm, "NTrAttMtx", "fpathCol", ObjectTypes.NcmrTransaction);
                        break;
                    case "AttDelBtn":
                        Attachments.DeleteAttachmentFile(itemEvent.CurrentForm, "NTrAttMtx", ObjectTypes.NcmrTransaction);
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        } //END OF OnItemPressedBefore

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Before and after double-click arrive as separate calls, so the helper's report of
            // whether it showed a file dialog is kept in a static flag on NcmrTransactionForm for
            // OnDoubleClickAfter to read.
            if (itemEvent.ItemUID == "NTrAttMtx")
            {
                bool isFileDialogDisplayed;
                bool cancelEvent;
                Attachments.AttachmentsMatrixOnDoubleClickBefore("NTrAttMtx", "fpathCol", new List<string> { "attPthCol", "attFNmCol", "attADtCol" }, ObjectTypes.NcmrTransaction, itemEvent, out isFileDialogDisplayed, out cancelEvent);
                NcmrTransactionForm.IsFileDialogDisplayed = isFileDialogDisplayed;
                // The event is cancelled only when the helper asks for it; otherwise the default
                // double-click still runs.
                if (cancelEvent)
                {
                    SetBubbleEvent(false);
                }
            }
        } //END OF OnDoubleClickBefore

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "NTrDefMtx":
                        try
                        {
                            INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                            (document as UIUDOBean).LoadFromForm(form);
                            (document.Defects as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                            // Every link press on this matrix is cancelled, but only the defect
                            // code column opens a form; a press in another column does nothing.
                            SetBubbleEvent(false);
                            if (itemEvent.ColUID == "defCodCol")
                            {
                                // Maps the defect's U_DefCode to the Code of its row in
                                // @DORBEFEN_ODEF, which keys the master data form.
                                string defectTableCode = QueryManager.ExecuteSimpleQuery<string>(null, "@DORBEFEN_ODEF", "Code", "U_DefCode", document.Defects.U_DefCode);
                                if (!string.IsNullOrEmpty(defectTableCode))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_42", defectTableCode, ObjectTypes.Defect, false);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        break;
                    case "NTrRsnMtx":
                        try
                        {
                            // Same pattern as the defects matrix: the reason line is Row - 1, and
                            // its U_NcmrRsnCode is matched against U_RsnCode in @DORBEFEN_ORNN.
                            INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                            (document as UIUDOBean).LoadFromForm(form);
                            (document.Reasons as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                            SetBubbleEvent(false);
                            if (itemEvent.ColUID == "rsnCodCol")
                            {
                                string reasonTableCode = QueryManager.ExecuteSimpleQuery<string>(null, "@DORBEFEN_ORNN", "Code", "U_RsnCode", document.Reasons.U_NcmrRsnCode);
                                if (!string.IsNullOrEmpty(reasonTableCode))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_CRS", reasonTableCode, ObjectTypes.NcmrReason, false);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        } //END OF OnMatrixLinkPressedBefore

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source counts matrix loads still to be skipped; each
                // skipped load lowers it by one. With a value of 2, the first two loads are
                // cancelled (2 to 1, then 1 to 0) and the third goes through.
                int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCount > 0)
                {
                    SetBubbleEvent(false);
                    UserDataSource loadDataSource = form.DataSources.UserDataSources.Item("Load");
                    loadDataSource.Value = (loadCount - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        } //END OF OnMatrixLoadBefore

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // After a press, only the tab items have an effect; SwitchFolder ignores all other
            // UIDs.
            SwitchFolder(itemEvent);
        } //END OF OnItemPressedAfter

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "StatusCmb":
                        {
                            try
                            {
                                // The form is frozen while the date fields change and unfrozen in
                                // finally, even when loading the document fails.
                                form.Freeze(true);
                                INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                                (document as UIUDOBean).LoadFromForm(form);
                                // Each known status enables exactly one date text box and disables
                                // the other three; for example "OH" enables only OnHDatTbx. Any
                                // other value, including empty, leaves the enabled states
                                // unchanged.
                                switch (document.U_Status)
                                {
                                    case "CR":
                                        form.Items.Item("CrtDatTbx").Enabled = true;
                                        form.Items.Item("StrDatTbx").Enabled = false;
                                        form.Items.Item("OnHDatTbx").Enabled = false;
                                        form.Items.Item("CldDatTbx").Enabled = false;
                                        break;
                                    case "ST":
                                        form.Items.Item("CrtDatTbx").Enabled = false;
                                        form.Items.Item("StrDatTbx").Enabled = true;
                                        form.Items.Item("OnHDatTbx").Enabled = false;
                                        form.Items.Item("CldDatTbx").Enabled = false;
                                        break;
                                    case "OH":
                                        form.Items.Item("CrtDatTbx").Enabled = false;
                                        form.Items.Item("StrDatTbx").Enabled = false;
                                        form.Items.Item("OnHDatTbx").Enabled = true;
                                        form.Items.Item("CldDatTbx").Enabled = false;
                                        break;
                                    case "CL":
                                        form.Items.Item("CrtDatTbx").Enabled = false;
                                        form.Items.Item("StrDatTbx").Enabled = false;
                                        form.Items.Item("OnHDatTbx").Enabled = false;
                                        form.Items.Item("CldDatTbx").Enabled = true;
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                form.Freeze(false);
                            }

                            break;
                        }
                    case "SeriesCmb":
                        {
                            // In find mode the series text box holds search input, so a series
                            // change does not overwrite it with a new number.
                            if (form.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                try
                                {
                                    form.Freeze(true);
                                    INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                                    (document as UIUDOBean).LoadFromForm(form);
                                    EditText docNumber = form.Items.Item("SeriesTbx").Specific as EditText;
                                    // The next number comes from the document series that
                                    // LoadFromForm read from the form, for the DORBEFEN_NcmrTrans
                                    // object, and is written straight into SeriesTbx.
                                    int nextDocNumber = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_NcmrTrans", document.Series);
                                    docNumber.Value = nextDocNumber.ToString();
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
                            break;
                        }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        } //END OF OnComboSelectAfter

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "NTrAttMtx")
            {
                bool isFileDialogDisplayed = NcmrTransactionForm.IsFileDialogDisplayed;
                Attachments.AttachmentsMatrixOnDoubleClickAfter("NTrAttMtx", "fpathCol", ObjectTypes.NcmrTransaction, itemEvent, ref isFileDialogDisplayed);
                NcmrTransactionForm.IsFileDialogDisplayed = isFileDialogDisplayed;
            }
        } //END OF OnDoubleClickAfter

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
            // The parentheses limit the ItemChanged check to the listed controls: NcCrtrTbx,
            // StatusCmb and SeriesCmb pass even when the event reports no change, and SeriesCmb
            // passes only through its own test.
            if ((itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID)) || itemEvent.ItemUID == "NcCrtrTbx" || itemEvent.ItemUID == "StatusCmb" || itemEvent.ItemUID == "SeriesCmb")
            {
                if (form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    // The document is created outside the try block, so a failure in the factory
                    // is not caught by this handler's error display.
                    var document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction) as INcmrTransaction;
                    try
                    {
                        form.Freeze(true);
                        (document as UIUDOBean).LoadFromForm(form);
                        // Defaults fill only empty fields, so values the user has set survive. A
                        // new document, for example, gets status "CR", purchased-items action "GR"
                        // and manufactured-items action "RW" before LoadToForm writes every field
                        // back.
                        if (string.IsNullOrEmpty(document.U_Status))
                        {
                            document.U_Status = "CR";
                        }
                        if (string.IsNullOrEmpty(document.U_PurItems))
                        {
                            document.U_PurItems = "GR";
                        }
                        if (string.IsNullOrEmpty(document.U_ManItems))
                        {
                            document.U_ManItems = "RW";
                        }
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception err)
                    {
                        // A load or write failure is shown on the status bar through a message key
                        // and is also registered with ExceptionHandler.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", err.Message);
                        ExceptionHandler.RegisterError(err.Message, true, err);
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
        } //END OF OnValidateAfter

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is static and shared by all NCMR forms, so closing any of them clears it,
            // whichever form set it.
            if (NcmrTransactionForm.IsTriggeredByQualityControlTest)
            {
                NcmrTransactionForm.IsTriggeredByQualityControlTest = false;
            }

            // Drops the map entry keyed by the closing form's UID, so the map does not keep
            // entries for forms that are closed.
            if (NcmrTransactionForm.QcTestFormUniqueIds.ContainsKey(itemEvent.FormUID))
            {
                NcmrTransactionForm.QcTestFormUniqueIds.Remove(itemEvent.FormUID);
            }
        } //END OF OnFormCloseAfter

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            var cFLEvent = itemEvent.CFL_Event;
            var dataTable = cFLEvent.SelectedObjects;
            try
            {
                // A null table or a selection with no rows leaves the form as it is; when several
                // rows are selected, only the first (index 0) is used.
                if (dataTable != null)
                {
                    var rows = dataTable.Rows;
                    try
                    {
                        if (rows.Count > 0)
                        {
                            switch (cFLEvent.ChooseFromListUID)
                            {
                                case "CFL_NcmrCreatorCode":
                                    {
                                        INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                                        (document as UIUDOBean).LoadFromForm(form);
                                        // Stores the inspector code as the creator code and keeps
                                        // the table Code in a DS_ field. SetDefaultSeries then
                                        // runs before LoadToForm, so the series the form shows is
                                        // the one chosen for the new creator.
                                        document.U_NcmrCrtCode = dataTable.GetValue("U_InsCode", 0);
                                        document.DS_NcmrCreatorTableCode = dataTable.GetValue("Code", 0);
                                        document.SetDefaultSeries();
                                        (document as UIUDOBean).LoadToForm(form);

                                        // Any mode other than add is switched to update, so the
                                        // change can be saved; in add mode the form stays in add.
                                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        {
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                        break;
                                    }
                                case "CFL_NcmrReasonCode":
                                    {
                                        INcmrTransaction document = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                                        (document as UIUDOBean).LoadFromForm(form);
                                        (document.Reasons as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                                        document.Reasons.U_NcmrRsnCode = dataTable.GetValue("U_RsnCode", 0);
                                        document.Reasons.DS_NcmrReasonTableCode = dataTable.GetValue("Code", 0);
                                        document.Reasons.DS_NcmrReasonName = dataTable.GetValue("U_RsnName", 0);
                                        (document as UIUDOBean).LoadToForm(form);

                                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        {
                                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }

                                        break;
                                    }
                            }
                        }
                    }
                    finally
                    {
                        // Rows are released in this inner finally; the data table, the list event
                        // and the form are released in the outer one, also when an exception was
                        // registered.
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
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(cFLEvent);
                Memory.ReleaseComObject(form);
            }
        } //END OF OnChooseFromListAfter

        //ENDREGION ItemEvents

        //OVERRIDES
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Filters by FormTypeEx, so only events from DORBEFEN_NcmrTrans forms reach the
            // overrides.
            return itemEvent.FormTypeEx == "DORBEFEN_NcmrTrans";
        } //END OF HandleEvent

        #region FormOperations

        /// <summary>
        /// Maps the four tabs to pane levels 1 to 4. Form settings are turned on only for the
        /// Detail and Attach tabs and point at the matrix on that tab: defects for Detail,
        /// attachments for Attach.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "DetailTab":
                        // Each case freezes the form while it changes the pane and the settings
                        // target, so the pane switch is redrawn once.
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "NTrDefMtx";
                        form.PaneLevel = 1;
                        form.Freeze(false);
                        break;
                    case "ActionTab":
                        form.Freeze(true);
                        form.Settings.Enabled = false;
                        form.PaneLevel = 2;
                        form.Freeze(false);
                        break;
                    case "NotesTab":
                        form.Freeze(true);
                        form.Settings.Enabled = false;
                        form.PaneLevel = 3;
                        form.Freeze(false);
                        break;
                    case "AttachTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "NTrAttMtx";
                        form.PaneLevel = 4;
                        form.Freeze(false);
                        break;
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
        } //END OF SwitchFolder

        /// <summary>
        /// Moves the item with the given UID to the given left and top position and releases the
        /// Item COM object afterwards.
        /// </summary>
        private void SetItemCoordinates(Form form, string itemUid, int left, int top)
        {
            SAPbouiCOM.Item matrix = form.Items.Item(itemUid);
            try
            {
                matrix.Left = left;
                matrix.Top = top;
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
            }
        } //END OF SetItemCoordinates

        /// <summary>
        /// Scans rows in 1-based order and returns the first selected one; with rows 2 and 4
        /// selected it returns 2. It returns -1 when no row is selected or the matrix is empty.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            Matrix matrix = form.Items.Item(matrixUid).Specific;
            int selectedIndex = -1;

            for (int i = 1; i <= matrix.RowCount; i++)
            {
                if (matrix.IsRowSelected(i))
                {
                    selectedIndex = i;
                    break;
                }
            }

            return selectedIndex;
        } //END OF GetSelectedRow
        #endregion

        #region AdditionalComponents

        /// <summary>
        /// The recordset is disposed by the using block; an empty result becomes "", which the
        /// caller treats as no inspector, and otherwise the NcmrInspectorTableCode field of the
        /// first row is returned.
        /// </summary>
        private string GetNcmrInspectorTableCode(int docId)
        {
            using (var rs = new QualityControlBaseQueries().GetNcmrTransactionInspectorTableCode(null, docId))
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
        /// Gives "" when no complaint matches, which tells the caller to open nothing; a match
        /// returns the ComplaintDocEntry field as a string, the form the document opener takes.
        /// </summary>
        private string GetQualityControlComplaintDocumentId(int docId)
        {
            using (var rs = new QualityControlBaseQueries().GetQualityControlComplaintDocEntry(null, docId))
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
        #endregion
        //ENDREGION AdditionalComponents

    }
}
