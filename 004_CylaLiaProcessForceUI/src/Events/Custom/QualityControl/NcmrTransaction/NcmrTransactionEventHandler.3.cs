/*
 * Handles item events for the NCMR transaction form and filters them by form type in HandleEvent.
 * Most handlers follow one pattern. They build a new INcmrTransaction through UdoFactoryClass,
 * fill it with LoadFromForm, read or change its fields, and call LoadToForm to write any changes
 * back. Link buttons and matrix links cancel the default action with SetBubbleEvent(false) and
 * open the related master data or document form themselves. Attachment handling is split across
 * press and double-click events, which coordinate through the isDisplayAttachment field and the
 * static NcmrTransactionForm.IsFileDialogDisplayed flag. Form COM references taken from the event
 * are released in finally blocks.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction;
    using CylaLia.ProcessForce.API.Queries.QualityControl;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using UI.Forms.Custom.QualityControl.NcmrTransaction;

    /// <summary>
    /// The attribute and HandleEvent name the same form type, so only events whose FormTypeEx is
    /// "DORBEFEN_NcmrTrans" reach the overrides below.
    /// </summary>
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionEventHandler : ApplicationItemEvent
    {
        public NcmrTransactionEventHandler() : base()
        {
            // Items in this list trigger the default-value refresh in OnValidateAfter when their
            // value has changed; NcCrtrTbx and StatusCmb also trigger it there even when
            // unchanged.
            validatingControls = new List<string>(1);

            validatingControls.Add("StatusCmb");
            validatingControls.Add("NcCrtrTbx");
            validatingControls.Add("NTrDefMtx");
            validatingControls.Add("NTrRsnMtx");
            validatingControls.Add("NTrAttMtx");
        }

        /// <summary>
        /// Dispatches on ItemUID, and each matched branch returns once it is handled. Link buttons
        /// reload the document from the form so they can read its current values before opening the
        /// linked form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                // Presses on the attachment matrix are cancelled while isDisplayAttachment is
                // false. AttDspBtn sets it to true just before clicking a cell, and AttBrwBtn sets
                // it back to false. No return follows, so the later checks run but none match this
                // UID.
                if (itemEvent.ItemUID == "NTrAttMtx" && !isDisplayAttachment)
                    SetBubbleEvent(false);

                if (itemEvent.ItemUID == "NcInspLnk")
                {
                    try
                    {
                        // A new document object is filled from the form only to read DocEntry,
                        // which is the key for the inspector table lookup.
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        // The default link action is cancelled before the lookup, so a press that
                        // finds no code opens nothing at all.
                        SetBubbleEvent(false);

                        // Returns "" when the query gives no row, which skips opening the master
                        // data form.
                        var ncmrInspectorTableCode = GetNcmrInspectorTableCode(oDocument.DocEntry);

                        if (!string.IsNullOrEmpty(ncmrInspectorTableCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_4", ncmrInspectorTableCode, ObjectTypes.NcmrInspectorTable, false);

                        return;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                }

                if (itemEvent.ItemUID == "NcCrtrLnk")
                {
                    try
                    {
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        SetBubbleEvent(false);

                        // Queries @DORBEFEN_OINN for its Code column by U_InsCode, using the
                        // creator code held on the document. An empty result leaves the press
                        // cancelled with nothing opened.
                        string ncmrCreatorCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OINN", "Code", "U_InsCode", oDocument.U_NcmrCrtCode);

                        if (!string.IsNullOrEmpty(ncmrCreatorCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_4", ncmrCreatorCode, ObjectTypes.NcmrInspectorTable, false);

                        return;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                }

                if (itemEvent.ItemUID == "QcTsNoLnk")
                {
                    try
                    {
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        SetBubbleEvent(false);

                        // Only a positive test number opens the QC test form; a value of 0 or less
                        // leaves the press cancelled and opens nothing.
                        if (oDocument.U_QcTestNo > 0)
                            FormOpener.OpenDocumentForm("DORBEFEN_OQCT", oDocument.U_QcTestNo.ToString(), ObjectTypes.QualityControlTest);

                        return;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                }

                if (itemEvent.ItemUID == "ComplNoLnk")
                {
                    try
                    {
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        SetBubbleEvent(false);

                        // The complaint DocEntry comes back as a string, or as "" when the query
                        // finds no complaint for this document.
                        string complaintNo = GetQualityControlComplaintDocumentId(oDocument.DocEntry);

                        if (!string.IsNullOrEmpty(complaintNo))
                            FormOpener.OpenDocumentForm("DORBEFEN_CPL", complaintNo, ObjectTypes.QualityControlComplaint);

                        return;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                }

                if (itemEvent.ItemUID == "AttBrwBtn")
                {
                    try
                    {
                        // The default press is not cancelled here, so the button's normal action
                        // goes on after the double-click below.
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);

                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        Matrix mtx = (oForm.Items.Item("NTrAttMtx").Specific as Matrix);
                        isDisplayAttachment = false;

                        // Focuses and double-clicks the cell in column 5 of the row whose number
                        // equals the Attachments count. Matrix rows are 1-based, so with 3
                        // attachment lines this targets row 3. If that column is fpathCol, the
                        // double-click runs OnDoubleClickBefore and OnDoubleClickAfter.
                        mtx.SetCellFocus(oDocument.Attachments.Count, 5);
                        (mtx.Columns.Item(5).Cells.Item(oDocument.Attachments.Count) as Cell).Click(BoCellClickType.ct_Double);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                    return;
                }

                if (itemEvent.ItemUID == "AttDspBtn")
                {
                    try
                    {
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);

                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        int row = GetSelectedRow(oForm, "NTrAttMtx");
                        if (row != -1 && (row - 1) < oDocument.Attachments.Count)
                        {
                            oDocument.Attachments.SetCurrentLine(row - 1);

                            if (!string.IsNullOrEmpty(oDocument.Attachments.U_FullPath))
                            {
                                // The flag is set before the click so that the guard at the top of
                                // this method lets the click on the attachment matrix through.
                                isDisplayAttachment = true;
                                (oForm.Items.Item("NTrAttMtx").Specific as Matrix).Columns.Item(5).Cells.Item(row).Click(BoCellClickType.ct_Regular);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                    return;
                }

                if (itemEvent.ItemUID == "AttDelBtn")
                    try
                    {
                        // The form stays frozen while the row is removed and the form is redrawn.
                        // There is no catch in this branch, so an exception goes past the inner
                        // and outer finally blocks to the caller.
                        oForm.Freeze(true);
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);

                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        int row = GetSelectedRow(oForm, "NTrAttMtx");
                        if (row != -1 && (row - 1) < oDocument.Attachments.Count)
                        {
                            oDocument.Attachments.SetCurrentLine(row - 1);

                            if (!string.IsNullOrEmpty(oDocument.Attachments.U_FullPath))
                            {
                                // The line is removed only when it has a path. LoadToForm then
                                // writes the shortened attachment list back to the matrix.
                                oDocument.Attachments.DelRowAtPos(row - 1);
                                (oDocument as UIUDOBean).LoadToForm(oForm);

                                // The form is switched to update mode only when a row was removed;
                                // add mode is kept so that a new document is still added.
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
            }
            finally
            {
                // Releases the COM form reference on every path, including the early returns
                // inside the branches above.
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Runs before a double-click on the path column of the attachment matrix. A row that
        /// already has a path is redrawn and the method returns. An empty row sets
        /// IsFileDialogDisplayed, which tells OnDoubleClickAfter to handle the chosen file. The
        /// event is not cancelled in either case.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "NTrAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);

                    INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                    (oDocument as UIUDOBean).LoadFromForm(oForm);

                    oDocument.Attachments.SetCurrentLine(itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(oDocument.Attachments.U_FullPath))
                    {
                        (oDocument as UIUDOBean).LoadToForm(oForm);
                        return;
                    }
                    // This static flag is read and cleared by OnDoubleClickAfter.
                    NcmrTransactionForm.IsFileDialogDisplayed = true;
                }
                finally
                {
                    // Unfreezes and releases the form on the early return as well as the normal
                    // exit.
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
        }

        /// <summary>
        /// Handles link arrows in the defects and reasons matrices. The clicked row becomes the
        /// current line, and the row's code is mapped to a table Code before the master data form
        /// opens.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "NTrDefMtx")
                {
                    try
                    {
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        oDocument.Defects.SetCurrentLine(itemEvent.Row - 1);

                        // The default link action is cancelled for every column of the defects
                        // matrix, not only defCodCol; other columns then open nothing.
                        SetBubbleEvent(false);

                        if (itemEvent.ColUID == "defCodCol")
                        {
                            // Queries @DORBEFEN_ODEF for its Code column by U_DefCode, using the
                            // defect code of the clicked line. An empty result opens nothing.
                            string defectCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ODEF", "Code", "U_DefCode", oDocument.Defects.U_DefCode);

                            if (!string.IsNullOrEmpty(defectCode))
                                FormOpener.OpenMasterDataForm("DORBEFEN_42", defectCode, ObjectTypes.Defect, false);
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                }

                if (itemEvent.ItemUID == "NTrRsnMtx")
                {
                    try
                    {
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);

                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        oDocument.Reasons.SetCurrentLine(itemEvent.Row - 1);

                        // As with defects, cancelling happens before the column check, so links in
                        // columns other than rsnCodCol do nothing.
                        SetBubbleEvent(false);

                        if (itemEvent.ColUID == "rsnCodCol")
                        {
                            // The reason line's U_NcmrRsnCode is looked up against U_RsnCode in
                            // @DORBEFEN_ORNN to get the table Code that the master data form
                            // needs.
                            string reasonCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORNN", "Code", "U_RsnCode", oDocument.Reasons.U_NcmrRsnCode);

                            if (!string.IsNullOrEmpty(reasonCode))
                                FormOpener.OpenMasterDataForm("DORBEFEN_CRS", reasonCode, ObjectTypes.NcmrReasonTable, false);
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown. While it is above 0, each matrix load
        /// is cancelled and the value drops by one. For example, a value of 2 cancels the next two
        /// loads, and 0 lets them through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                // An empty or non-numeric value makes Convert.ToInt32 throw. The catch then
                // returns without cancelling, so the load goes ahead.
                int load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
                return;
            }
            catch (Exception) { return; }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Every press, after its default handling, is passed to SwitchFolder; only the four
            // tab UIDs have any effect there.
            SwitchFolder(itemEvent);
        }

        /// <summary>
        /// Reacts to a changed status or series combo. Status changes switch which date box can be
        /// edited, and series changes fill in the next document number.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "StatusCmb")
                {
                    try
                    {
                        oForm.Freeze(true);
                        INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                        (oDocument as UIUDOBean).LoadFromForm(oForm);

                        // Each listed status code enables only its own date box and disables the
                        // other three. An empty or unlisted status leaves the date boxes as they
                        // were.
                        switch (oDocument.U_Status)
                        {
                            case "CR":
                                oForm.Items.Item("CrtDatTbx").Enabled = true;
                                oForm.Items.Item("StrDatTbx").Enabled = false;
                                oForm.Items.Item("OnHDatTbx").Enabled = false;
                                oForm.Items.Item("CldDatTbx").Enabled = false;
                                break;

                            case "ST":
                                oForm.Items.Item("CrtDatTbx").Enabled = false;
                                oForm.Items.Item("StrDatTbx").Enabled = true;
                                oForm.Items.Item("OnHDatTbx").Enabled = false;
                                oForm.Items.Item("CldDatTbx").Enabled = false;
                                break;

                            case "OH":
                                oForm.Items.Item("CrtDatTbx").Enabled = false;
                                oForm.Items.Item("StrDatTbx").Enabled = false;
                                oForm.Items.Item("OnHDatTbx").Enabled = true;
                                oForm.Items.Item("CldDatTbx").Enabled = false;
                                break;

                            case "CL":
                                oForm.Items.Item("CrtDatTbx").Enabled = false;
                                oForm.Items.Item("StrDatTbx").Enabled = false;
                                oForm.Items.Item("OnHDatTbx").Enabled = false;
                                oForm.Items.Item("CldDatTbx").Enabled = true;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                    return;
                }

                if (itemEvent.ItemUID == "SeriesCmb")
                {
                    // Find mode is skipped so that a search by series does not get a number
                    // written into SeriesTbx.
                    if (oForm.Mode != BoFormMode.fm_FIND_MODE)
                        try
                        {
                            oForm.Freeze(true);
                            // DocumentSeriesTools returns the next number for the series just read
                            // from the form, and it is written straight into SeriesTbx as text.
                            INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                            (oDocument as UIUDOBean).LoadFromForm(oForm);

                            (oForm.Items.Item("SeriesTbx").Specific as EditText).Value = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_NcmrTrans", oDocument.Series).ToString();
                            return;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            return;
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Runs after the double-click on the path column. When OnDoubleClickBefore set
        /// IsFileDialogDisplayed, the flag is cleared and the chosen row is checked for a path.
        /// Either way the document is written back to the form.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "NTrAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);

                    INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                    (oDocument as UIUDOBean).LoadFromForm(oForm);

                    if (NcmrTransactionForm.IsFileDialogDisplayed == true)
                    {
                        NcmrTransactionForm.IsFileDialogDisplayed = false;

                        oDocument.Attachments.SetCurrentLine(itemEvent.Row - 1);

                        if (!string.IsNullOrEmpty(oDocument.Attachments.U_FullPath))
                        {
                            // The path is assigned as "" and then the same value again, so the
                            // row's U_FullPath setter runs even though the value ends unchanged.
                            var path = oDocument.Attachments.U_FullPath;
                            oDocument.Attachments.U_FullPath = "";
                            oDocument.Attachments.U_FullPath = path;

                            // This path sets update mode without the add-mode check used after
                            // deletes and choose-from-list selections.
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                        oDocument.Attachments.SetCurrentLine(itemEvent.Row - 1);

                    (oDocument as UIUDOBean).LoadToForm(oForm);
                }
                finally
                {
                    oForm.Freeze(false);

                    Memory.ReleaseComObject(oForm);
                }
            }
        }

        /// <summary>
        /// Runs after validation and fills empty status and item-handling fields with defaults
        /// before redrawing the form. Find mode is skipped so search criteria are left untouched.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {

            // A changed item from validatingControls qualifies, while NcCrtrTbx, StatusCmb and
            // SeriesCmb qualify even when unchanged.
            if ((itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                || itemEvent.ItemUID == "NcCrtrTbx" || itemEvent.ItemUID == "StatusCmb" || itemEvent.ItemUID == "SeriesCmb")
            {
                if (oForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction) as INcmrTransaction;
                    try
                    {
                        oForm.Freeze(true);
                        (doc as UIUDOBean).LoadFromForm(oForm);

                        // Only empty fields are filled, so values the user already chose are kept.
                        // For example, an empty status becomes "CR", while "ST" stays "ST".
                        if(string.IsNullOrEmpty(doc.U_Status))
                            doc.U_Status = "CR";

                        if (string.IsNullOrEmpty(doc.U_PurItems))
                            doc.U_PurItems = "GR";

                        if (string.IsNullOrEmpty(doc.U_ManItems))
                            doc.U_ManItems = "RW";

                        (doc as UIUDOBean).LoadToForm(oForm);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // A failure is shown on the status bar through a message key with the
                        // exception text, and it is also registered with ExceptionHandler.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// IsTriggeredByQualityControlTest is static, so closing any form of this type clears it.
        /// Only the closing form's own UID is removed from QcTestFormUniqueIds.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (NcmrTransactionForm.IsTriggeredByQualityControlTest)
                NcmrTransactionForm.IsTriggeredByQualityControlTest = false;

            if (NcmrTransactionForm.QcTestFormUniqueIds.ContainsKey(itemEvent.FormUID))
                NcmrTransactionForm.QcTestFormUniqueIds.Remove(itemEvent.FormUID);
        }


        /// <summary>
        /// Copies values from the first selected row (index 0) of a choose-from-list into the
        /// document. Any further selected rows are ignored. A null SelectedObjects or zero rows
        /// changes nothing.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvent = (itemEvent.CFL_Event as ChooseFromListEvent);
            DataTable oSelectedObjects = oCFLEvent.SelectedObjects;
            try
            {
                if (oSelectedObjects != null)
                {
                    DataRows rows = oSelectedObjects.Rows;
                    try
                    {
                        if (rows.Count > 0)
                        {
                            if (oCFLEvent.ChooseFromListUID == "CFL_NcmrCreatorCode")
                            {
                                INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                                (oDocument as UIUDOBean).LoadFromForm(oForm);

                                // The creator's U_InsCode and table Code are both stored:
                                // U_NcmrCrtCode is what the creator link later looks up, and
                                // DS_NcmrCreatorTableCode holds the Code.
                                oDocument.U_NcmrCrtCode = oSelectedObjects.GetValue("U_InsCode", 0);
                                oDocument.DS_NcmrCreatorTableCode = oSelectedObjects.GetValue("Code", 0);

                                // SetDefaultSeries runs before LoadToForm, so the redrawn form
                                // shows the series it picks.
                                oDocument.SetDefaultSeries();

                                (oDocument as UIUDOBean).LoadToForm(oForm);

                                // Add mode is kept so a new document is still added; otherwise the
                                // form is marked as changed.
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (oCFLEvent.ChooseFromListUID == "CFL_NcmrReasonCode")
                            {
                                INcmrTransaction oDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction);
                                (oDocument as UIUDOBean).LoadFromForm(oForm);

                                // The 1-based matrix row of the event selects the 0-based reasons
                                // line that receives the chosen code, table Code and name.
                                oDocument.Reasons.SetCurrentLine(itemEvent.Row - 1);
                                oDocument.Reasons.U_NcmrRsnCode = oSelectedObjects.GetValue("U_RsnCode", 0);
                                oDocument.Reasons.DS_NcmrReasonTableCode = oSelectedObjects.GetValue("Code", 0);
                                oDocument.Reasons.DS_NcmrReasonName = oSelectedObjects.GetValue("U_RsnName", 0);

                                (oDocument as UIUDOBean).LoadToForm(oForm);

                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        // The rows collection is released before the outer finally releases the
                        // selected objects, the event and the form.
                        Memory.ReleaseComObject(rows);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                Memory.ReleaseComObject(oSelectedObjects);
                Memory.ReleaseComObject(oCFLEvent);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx is "DORBEFEN_NcmrTrans" are accepted; everything
        /// else is ignored by this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_NcmrTrans";
        }

        /// <summary>
        /// Maps the four tab items to pane levels 1 to 4. The form's Settings are enabled for the
        /// defects matrix on DetailTab and the attachment matrix on AttachTab. Settings are
        /// disabled on ActionTab and NotesTab, which have no MatrixUID assigned.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DetailTab")
                {
                    oForm.Freeze(true);
                    // Settings must be enabled before MatrixUID is set, so the settings dialog
                    // points at the matrix shown on this pane.
                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "NTrDefMtx";
                    oForm.PaneLevel = 1;
                    oForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "ActionTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = false;
                    oForm.PaneLevel = 2;
                    oForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "NotesTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = false;
                    oForm.PaneLevel = 3;
                    oForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "AttachTab")
                {
                    oForm.Freeze(true);
                    oForm.Settings.Enabled = true;
                    oForm.Settings.MatrixUID = "NTrAttMtx";
                    oForm.PaneLevel = 4;
                    oForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Moves the named item to the given left and top, then releases the Item COM object, even
        /// if setting a coordinate throws.
        /// </summary>
        private void SetItemCoordinates(Form form, string itemUid, int left, int top)
        {
            Item oItem = form.Items.Item(itemUid);
            try
            {
                oItem.Left = left;
                oItem.Top = top;
            }
            finally
            {
                Memory.ReleaseComObject(oItem);
            }
        }

        /// <summary>
        /// Scans the rows from 1 up to RowCount and returns the first selected row. For example, if
        /// rows 2 and 4 are selected, it returns 2. It returns -1 when no row is selected or the
        /// matrix is empty.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            Matrix aMatrix = (form.Items.Item(matrixUid).Specific as Matrix);
            int row = -1;
            for (int i = 1; i <= aMatrix.RowCount; i++)
            {
                if (aMatrix.IsRowSelected(i))
                {
                    row = i;
                    break;
                }
            }
            return row;
        }

        /// <summary>
        /// Returns "" when the query gives no record; otherwise it returns the
        /// NcmrInspectorTableCode field of the first record. The using block disposes the record
        /// set on both paths.
        /// </summary>
        private string GetNcmrInspectorTableCode(int docId)
        {
            using (var recordSet = new QualityControlBaseQueries().GetNcmrTransactionInspectorTableCode("", docId))
            {
                if (recordSet.RecordCount == 0)
                    return "";

                return recordSet.Fields.Item("NcmrInspectorTableCode").Value;
            }
        }

        /// <summary>
        /// The ComplaintDocEntry value is turned into a string, so DocEntry 15 becomes "15". An
        /// empty result gives "", which callers treat as no complaint.
        /// </summary>
        private string GetQualityControlComplaintDocumentId(int docId)
        {
            using (var recordSet = new QualityControlBaseQueries().GetQualityControlComplaintDocEntry("", docId))
            {
                if (recordSet.RecordCount == 0)
                    return "";

                return recordSet.Fields.Item("ComplaintDocEntry").Value.ToString();
            }
        }
    }
}
