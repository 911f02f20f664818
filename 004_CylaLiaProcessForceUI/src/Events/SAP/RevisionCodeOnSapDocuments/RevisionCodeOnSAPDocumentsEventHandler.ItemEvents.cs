/*
 * Adds item revision handling to the document matrices of many SAP Business One form types, and
 * only runs for types listed in FormsWithRevision. Each form type is mapped to its matrix UID and
 * item-code column UID, and the handler fills the U_Revision and U_RevisionName columns of that
 * matrix. After an item choose-from-list closes, a new thread reads a CSHS record and, unless it
 * says Refresh is "Y", writes each new row's default revision. The allowed revision statuses
 * depend on the form type. Revisions picked through the revision choose-from-list or a data
 * selector go into the clicked row. For two form types, a combo at item 234000001 snapshots the
 * rows' revisions, which a load of form 142 or 139 restores by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.SalesOrder;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Events.SAP.SalesOrder.SalesOrderEventHandler;
using ChooseFromListEvent = SAPbouiCOM.ChooseFromListEvent;
using Form = SAPbouiCOM.Form;
using Matrix = SAPbouiCOM.Matrix;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments
{
    [EnableEvent]
    [ApplyFilter(new[] { "721", "720", "1250000940", "940", "1470000200", "1250000102", "540000988", "142", "143", "234234568", "182", "141", "181", "60092", "1250000100", "149", "139", "140", "234234567", "180", "65308", "65300", "133", "60090", "179", "60091", "1474000006", "1474000001" })]
    partial class RevisionCodeOnSAPDocumentsEventHandler : ApplicationItemEvent
    {
        // Set true when an item choose-from-list opens on the document matrix. Nothing in this
        // file reads it or sets it back to false.
        public static bool IsItemsCFLOpened = false;
        // Form UID of the form whose item choose-from-list was opened last, recorded in
        // OnChooseFromListBefore.
        public static string SalesOrderFormId = string.Empty;
        // Form type of that same form, recorded together with SalesOrderFormId.
        public static string SalesOrderFormType = string.Empty;
        // Matrix row the item choose-from-list was opened from. OnFormActivateAfter sets it to -1
        // once a pending focus change has been handled.
        public static int RowNo;
        // Matrix row count at the moment the item choose-from-list opened, read from the matrix
        // given by GetMatrixUID.
        public static int RowCount;
        // When true, the next activation of a handled form moves focus to
        // ItemsCFLEventHandler.position and then clears this flag. Nothing in this file sets it to
        // true.
        public static bool NeedsToChangeFocus = false;

        // Holds the same form types as the ApplyFilter attribute. HandleEvent and
        // OnDataSelectionAfter accept only these types.
        public static string[] FormsWithRevision = new[] { "721", "720", "1250000940", "940", "1470000200", "1250000102", "540000988", "142", "143", "234234568", "182", "141", "181", "60092", "1250000100", "149", "139", "140", "234234567", "180", "65308", "65300", "133", "60090", "179", "60091", "1474000006", "1474000001" };
        // Form types whose default revision may have status ACT, BPO or ENG. See
        // GetAvailableStatusesForForm.
        public static string[] FormsForEngineeringAndPhasedOutRevisions = new[] { "721", "720", "1250000940", "940", "143", "DORBEFEN_PickReceipt", "DORBEFEN_PickOrder", "DORBEFEN_PReceiptBatchS", "DORBEFEN_PReceiptSerSel" };
        // Form types whose default revision may have status ACT or ENG, but not BPO.
        public static string[] FormsForEngineeringAndRevisions = new[] { "DORBEFEN_OBOMCode", "DORBEFEN_ManufacOrd" };

        // Snapshot of non-empty rows, in matrix order, taken in OnComboSelectBefore and applied in
        // OnFormLoadAfter. OnComboSelectAfter clears it, so a restore only happens if the target
        // form's load event arrives between the combo's before and after events.
        private List<ItemRevisionInfo> tempRevisions = new List<ItemRevisionInfo>();

        // Maps a form type to the UID of its document matrix. For example, "940" gives "23",
        // "1474000001" gives "1470000021", and any unlisted type such as "139" gives "38".
        public static string GetMatrixUID(string FormTypeEx)
        {
            switch (FormTypeEx)
            {
                case "1250000100":
                case "1250000102":
                    return "1250000045";
                case "940":
                case "1250000940":
                    return "23";
                case "720":
                case "721":
                    return "13";
                case "1474000006":
                    return "1470000022";
                case "1474000001":
                    return "1470000021";
                default:
                    return "38";
            }
        }

        // After the combo at 234000001 changes on form type 1250000100 or 1250000102, drops any
        // snapshot that no form load used.
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            string itemUID = itemEvent.ItemUID;
            if (itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
            {
                if (itemUID == "234000001")
                {
                    if (tempRevisions != null)
                    {
                        tempRevisions.Clear();
                    }
                }
            }
        }


        // One saved row. Its RevisionCode and RevisionName stay empty when their column was
        // hidden.
        private class ItemRevisionInfo
        {
            public string ItemCode { get; set; }
            public string RevisionCode { get; set; }
            public string RevisionName { get; set; }
        }

        // Before the combo at 234000001 changes on form type 1250000100 or 1250000102, copies
        // every row's item code and revision into tempRevisions.
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = null;
            Item item = null;
            Matrix matrix = null;
            string itemUID = itemEvent.ItemUID;

            if (itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
            {
                if (itemUID == "234000001")
                {
                    // A list that already holds entries is replaced rather than appended to, so
                    // the snapshot reflects only the current matrix.
                    if (tempRevisions == null || tempRevisions.Count > 0)
                        tempRevisions = new List<ItemRevisionInfo>();

                    try
                    {
                        items = form.Items;
                        item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                        matrix = item.Specific as Matrix;

                        // A saved entry is only made for rows that have an item code.
                        for (int i = 1; i <= matrix.RowCount; i++)
                        {
                            string codeUid = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                            string itemCode = (matrix.GetCellSpecific(codeUid, i) as EditText).Value;
                            string revisionCode = string.Empty;
                            string revisionName = string.Empty;
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                // A hidden column is not read. Its entry keeps an empty string,
                                // which a restore later writes back as empty.
                                if (matrix.Columns.Item("U_Revision").Visible)
                                    revisionCode = (matrix.GetCellSpecific("U_Revision", i) as EditText).Value;
                                if (matrix.Columns.Item("U_RevisionName").Visible)
                                    revisionName = (matrix.GetCellSpecific("U_RevisionName", i) as EditText).Value;
                                tempRevisions.Add(new ItemRevisionInfo { ItemCode = itemCode, RevisionCode = revisionCode, RevisionName = revisionName });
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
                    }
                    finally
                    {
                        // Runs on success and on failure alike. If the error occurred before the
                        // matrix lookup, matrix or item can still be null here.
                        Memory.ReleaseComObject(matrix, item, items);
                    }
                }
            }
        }

        // Attaches the revision choose-from-list and makes the name column read-only. For types
        // other than 1474000006 and 1474000001, it also locks link columns and, on 142 or 139,
        // applies the saved snapshot.
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, string.Empty, "U_Revision");
            ItemRevisionsHelper.SetRevisionNameColumnReadOnly(itemEvent.CurrentForm, string.Empty, "U_RevisionName");
            if (itemEvent.FormTypeEx != "1474000006" && itemEvent.FormTypeEx != "1474000001" )
            {
                var matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix;

                // Types 940 and 1250000940 lock U_DocEntry, U_ItemType and U_LineNum but leave
                // U_DocNum editable. Types 1250000100 and 1250000102 lock none of these columns.
                if (itemEvent.FormTypeEx != "940" && itemEvent.FormTypeEx != "1250000940" && itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102")
                {
                    matrix.Columns.Item("U_DocNum").Editable = false;
                    matrix.Columns.Item("U_DocEntry").Editable = false;
                    matrix.Columns.Item("U_ItemType").Editable = false;
                    matrix.Columns.Item("U_LineNum").Editable = false;
                }
                else if (itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102")
                {
                    matrix.Columns.Item("U_DocEntry").Editable = false;
                    matrix.Columns.Item("U_ItemType").Editable = false;
                    matrix.Columns.Item("U_LineNum").Editable = false;
                }

                // Only these two target form types receive a saved snapshot.
                if (itemEvent.FormTypeEx.Equals("142", StringComparison.InvariantCultureIgnoreCase) ||
                    itemEvent.FormTypeEx.Equals("139", StringComparison.InvariantCultureIgnoreCase))
                {
                    var codeUid = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                    var list = new List<string>();
                    for (int i = 1; i <= matrix.RowCount; i++)
                    {

                        var itemCode = (matrix.GetCellSpecific(codeUid, i) as EditText).Value;
                        if (!string.IsNullOrEmpty(itemCode))
                        {
                            list.Add(itemCode);
                        }
                    }

                    // Saved revisions are restored only when the target's non-empty row count
                    // equals the saved count. The n-th non-empty row gets the n-th entry.
                    if (tempRevisions != null && list.Count == tempRevisions.Count)
                    {
                        // filledRow indexes tempRevisions. For example, with item codes on rows 1,
                        // 2 and 4 of 5 and three saved entries, rows 1, 2 and 4 get entries 0, 1
                        // and 2. Item codes are not compared.
                        int filledRow = 0;
                        for (int i = 1; i <= matrix.RowCount; i++)
                        {
                            if (!string.IsNullOrEmpty((matrix.GetCellSpecific(codeUid, i) as EditText).Value))
                            {
                                matrix.SetCellWithoutValidation(i, "U_Revision", tempRevisions[filledRow].RevisionCode);
                                matrix.SetCellWithoutValidation(i, "U_RevisionName", tempRevisions[filledRow++].RevisionName);
                            }
                        }
                        // Clearing the snapshot keeps a later load from applying it a second time.
                        tempRevisions.Clear();
                    }
                }
            }
        }

        // Pressing the link arrow in the LinkedMor column opens form DORBEFEN_6 for the row's
        // U_DocEntry. The bubble is cancelled even when U_DocEntry is empty, so the default link
        // action never runs for that column.
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx) && itemEvent.ColUID == "LinkedMor")
            {
                
                Matrix matrix = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Matrix;

                String docEntry = (matrix.GetCellSpecific("U_DocEntry", itemEvent.Row)).Value.Trim();
                if (!String.IsNullOrEmpty(docEntry))
                {
                    API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, ObjectTypes.OCI);
                }
                SetBubbleEvent(false);
            }

        }

        // Records the item choose-from-list context when the list is opened on the document
        // matrix. For CFL_RevisionCode, it sets the list's conditions from the row's item-code
        // column.
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflE = itemEvent.CFL_Event;

            // Columns "1" and "3" qualify on any form type. Column "1250000001" qualifies only on
            // 1250000100 or 1250000102, and column "2" only on 139. The item must also be the
            // form's matrix.
            if ((cflE.ColUID == "1" || cflE.ColUID == "3" ||
                 (cflE.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000100") ||
                 (cflE.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000102") ||
                 (cflE.ColUID == "2" && itemEvent.FormTypeEx == "139")) &&
                GetMatrixUID(itemEvent.FormTypeEx) == itemEvent.ItemUID)
            {
                IsItemsCFLOpened = true;
                SalesOrderFormId = itemEvent.FormUID;
                SalesOrderFormType = itemEvent.FormTypeEx;
                RowNo = itemEvent.Row;
                RowCount = (itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix).RowCount;
            }
            if (cflE.ChooseFromListUID == "CFL_RevisionCode")
            {
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(itemEvent.CurrentForm, cflE.ChooseFromListUID, itemEvent.ItemUID, GetMatrixItemCodeIndex(itemEvent.FormTypeEx), itemEvent.Row);
            }
        }

        // On activation, locks the link columns again and, if a focus change is pending, applies
        // it once.
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Matrix matrix = null;
            try
            {
                // Forms without that matrix item leave matrix null, and the null check below then
                // skips the locking.
                matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix;
            }
            catch { }

            // Unlike OnFormLoadAfter, types 940 and 1250000940 are left out of the locking here
            // entirely.
            if (itemEvent.FormTypeEx != "940" && itemEvent.FormTypeEx != "1250000940" && itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102" && itemEvent.FormTypeEx != "1474000006" && itemEvent.FormTypeEx != "1474000001" && matrix != null)
            {
                try
                {
                    matrix.Columns.Item("U_DocNum").Editable = false;
                    matrix.Columns.Item("U_DocEntry").Editable = false;
                    matrix.Columns.Item("U_ItemType").Editable = false;
                    matrix.Columns.Item("U_LineNum").Editable = false;
                }
                catch
                {
                }
            }

            if (NeedsToChangeFocus)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    var items = form.Items;
                    var item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                    matrix = item.Specific as Matrix;

                    try
                    {
                        // The target cell comes from ItemsCFLEventHandler.position. A failure to
                        // focus it is ignored.
                        matrix.SetCellFocus(ItemsCFLEventHandler.position.rowIndex, ItemsCFLEventHandler.position.ColumnIndex);
                    }
                    catch (Exception)
                    {
                    }

                    Memory.ReleaseComObject(matrix, item, items);
                }
                catch
                {
                }
                finally
                {
                    // Runs whether or not focusing worked, so each pending focus change is tried
                    // only once. The form is unfrozen whether or not this method froze it.
                    NeedsToChangeFocus = false;
                    RowNo = -1;
                    form.Freeze(false);
                }
            }
        }
                
        // Cancels validation of a revision cell left empty on a row that has an item code, and
        // shows an error message with the row number.
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx))
            {
                if (itemEvent.ColUID == "U_Revision")
                {
                    var matrix = form.Items.Item(itemEvent.ItemUID).Specific as Matrix;

                    string rev = (matrix.GetCellSpecific("U_Revision", itemEvent.Row) as EditText).Value;
                    string codeUid = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                    string itemCode = (matrix.GetCellSpecific(codeUid, itemEvent.Row) as EditText).Value;
                    if (!string.IsNullOrEmpty(itemCode) && string.IsNullOrEmpty(rev))
                    {
                        StatusBarTools.DisplayErrorMessage("Substitutes_RowHasntRevisionCodeFilled", itemEvent.Row);
                        SetBubbleEvent(false);    
                    }
                }
            }
        }
        // After a revision edit on a row without an item code, clears both revision cells. The
        // focus captured before the writes is then put back.
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx) && itemEvent.ColUID == "U_Revision")
            {

                try
                {
                    // The freeze sits inside the try, and the finally releases it even when an
                    // error is registered.
                    form.Freeze(true);

                    var matrix = form.Items.Item(itemEvent.ItemUID).Specific as Matrix;

                    var cell = matrix.GetCellFocus();
                    string codeUid = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                    var itemCode = (matrix.GetCellSpecific(codeUid, itemEvent.Row) as EditText).Value;


                    if (string.IsNullOrEmpty(itemCode))
                    {
                        matrix.SetCellWithoutValidation(itemEvent.Row, "U_Revision", string.Empty);
                        matrix.SetCellWithoutValidation(itemEvent.Row, "U_RevisionName", string.Empty);

                        try
                        {
                            matrix.SetCellFocus(cell.rowIndex, cell.ColumnIndex);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception err)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        // Maps a form type to its item-code column UID. For example, "1250000102" gives
        // "1250000001", "1474000006" gives "1470000001", and any other type gives "1".
        public static string GetMatrixItemCodeIndex(string FormTypeEx)
        {
            switch (FormTypeEx)
            {
                case "1250000100":
                case "1250000102":
                    return "1250000001";
                case "1474000001":
                case "1474000006":
                    return "1470000001";
                default:
                    return "1";
            }
        }

        // Writes default revisions into Size rows starting at Row. It is called on the thread
        // started by OnChooseFromListAfter, through AsyncCompute.
        private void SetDefaultRevisionValues(InnerItemEventDetails itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);

                // When ShouldHandleItemCFL is true, the sales-order line-filling routine also runs
                // for each row after its revision is written.
                bool DoWeReactOnCFLEvent = SalesOrderEventHandler.ShouldHandleItemCFL(itemEvent);
                NewLineAddedHelpingParameters fillingColumnsHelpParam = null;
                if (DoWeReactOnCFLEvent)
                { fillingColumnsHelpParam = new NewLineAddedHelpingParameters(itemEvent); }
                var matrix = form.Items.Item(itemEvent.ItemUID).Specific as Matrix;

                for (int i = 0; i < itemEvent.Size; i++)
                {
                    bool hasToTryAgain = true;
                    int tryCounter = 0;

                    // A row whose read or write throws is retried up to 10 times with 100 ms
                    // pauses, so about one second at most per row.
                    while (hasToTryAgain && tryCounter < 10)
                    {
                        try
                        {
                            var codeUid = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                            var itemCode = (matrix.GetCellSpecific(codeUid, itemEvent.Row + i) as EditText).Value;

                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                // Statuses come from the form's type, and only the first revision
                                // returned is used.
                                var revisionInfo = GetDefaultRevision(itemCode, GetAvailableStatusesForForm(form.TypeEx));
                                // An empty code only shows a message. Empty strings are still
                                // written below, which clears any revision the row already had.
                                if (string.IsNullOrEmpty(revisionInfo.Item1))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoValidRevisionsForItemMessage", itemCode);
                                }
                                CellPosition cell = null;
                                // Focus is saved and put back only when more than one row was
                                // chosen.
                                if (itemEvent.Size > 1)
                                {
                                    cell = matrix.GetCellFocus();
                                }

                                matrix.SetCellWithoutValidation(itemEvent.Row + i, "U_Revision", revisionInfo.Item1);
                                matrix.SetCellWithoutValidation(itemEvent.Row + i, "U_RevisionName", revisionInfo.Item2);
                                if (DoWeReactOnCFLEvent)
                                {
                                    fillingColumnsHelpParam.row = itemEvent.Row + i;
                                    NewLineAddedFillingColumnsMethod(fillingColumnsHelpParam);
                                }
                                try
                                {
                                    if (cell != null)
                                    {
                                        matrix.SetCellFocus(cell.rowIndex, cell.ColumnIndex);
                                    }
                                }
                                catch (Exception)
                                {
                                }

                            }

                            hasToTryAgain = false;
                        }
                        catch (Exception)
                        {
                            Thread.Sleep(100);
                            tryCounter++;
                        }
                    }

                    // A row that used up all 10 tries stops the loop, so later rows get no default
                    // revision.
                    if (tryCounter == 10)
                    {
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
            }
            finally
            {
                // A failing unfreeze is swallowed so that no exception escapes the finally block.
                try
                {
                    form.Freeze(false);
                }
                catch (Exception)
                {
                }
            }
        }

        // Returns a new list on each call. For example, "720" gives ACT, BPO and ENG;
        // "DORBEFEN_ManufacOrd" gives ACT and ENG; "142" gives only ACT.
        public static List<string> GetAvailableStatusesForForm(string formTypeEx)
        {
            List<string> availableStatuses;
            if (FormsForEngineeringAndPhasedOutRevisions.Any(p => p == formTypeEx))
            {
                availableStatuses = new List<string>
                    {
                        "ACT",
                        "BPO",
                        "ENG"
                    };
            }
            else if (FormsForEngineeringAndRevisions.Any(p => p == formTypeEx))
            {
                availableStatuses = new List<string>
                    {
                        "ACT",
                        "ENG"
                    };
            }
            else
            {
                availableStatuses = new List<string>() { "ACT" };
            }
            return availableStatuses;
        }

        // Returns the first record's Code and Description. No records and any exception both give
        // a pair of empty strings, so callers cannot tell the two apart.
        Tuple<string, string> GetDefaultRevision(string itemCode, List<string> availableStatuses)
        {
            try
            {
                using (CTRecordset rs = new ItemDetailsBaseQuerties().GetValidItemRevisions("", itemCode, availableStatuses))
                {
                    return rs.RecordCount == 0 ? Tuple.Create("", "") : Tuple.Create(rs.Fields.Item("Code").Value, rs.Fields.Item("Description").Value);
                }
            }
            catch (Exception) { }
            return Tuple.Create("", "");
        }

        // Events from form types outside FormsWithRevision are not handled.
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return FormsWithRevision.Contains(itemEvent.FormTypeEx);
        }

        // Copies the event fields the worker thread needs into a plain object, so the thread does
        // not hold the ref event. The first constructor leaves Size at 0, so callers must set it.
        public class InnerItemEventDetails
        {
            public InnerItemEventDetails(PItemEvent ev)
            {
                this.CurrentForm = ev.CurrentForm;
                this.Row = ev.Row;
                this.ItemUID = ev.ItemUID;
                this.FormTypeEx = ev.FormTypeEx;
            }

            public Form CurrentForm { get; set; }
            public int Row { get; set; }
            public string ItemUID { get; set; }
            public string FormTypeEx { get; set; }
            public int Size { get; set; }

            public InnerItemEventDetails(Form form, string formTypeEx, string itemUID, int firstRow, int rowsCount)
            {
                CurrentForm = form;
                FormTypeEx = formTypeEx;
                ItemUID = itemUID;
                Row = firstRow;
                Size = rowsCount;
            }
        }

        // Entry point of the worker thread. It waits 100 ms, then stops if no rows were chosen.
        void AsyncCompute(object itemevent)
        {
            InnerItemEventDetails pev = itemevent as InnerItemEventDetails;
            Thread.Sleep(100);

            if (pev.Size == 0)
                return;

            var mng = new QueryManager();

            mng.SimpleTableName = "CSHS";
            mng.SetSimpleResultFields(new[] { "Refresh" });

            // The lookup matches this form type, matrix item and the U_Revision column, with
            // Refresh equal to "Y".
            mng.SetSimpleWhereFields(new[] { "FormID", "ItemID", "ColID", "Refresh" });

            using (CTRecordset rs = mng.ExecuteSimpleParameters(string.Empty, pev.FormTypeEx, pev.ItemUID, "U_Revision", "Y"))
            {

                // Defaults are written when the result has no fields. When the result has fields,
                // a Refresh value of "Y" stops the method before any revision is written.
                var setRevision = (rs.Fields.Count == 0);
                if (!setRevision)
                {
                    if (rs.Fields.Item("Refresh").Value == "Y")
                    {
                        return;
                    }
                }
                SetDefaultRevisionValues(pev);
            }
        }

        // After a choose-from-list closes, finds its object type. Types 4 and 1470000062, and type
        // 73 on form 139, start the background default-revision fill. A CFL_RevisionCode choice is
        // written straight into the row.
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflE = itemEvent.CFL_Event;
            try
            {
                string relatedObjectType = string.Empty;
                // On these four form types the object type is fixed to "4" only for the listed
                // columns. Otherwise it stays empty, TryParse makes it 0, and no thread starts.
                if (itemEvent.FormTypeEx == "1474000001" || itemEvent.FormTypeEx == "1474000006")
                {
                    if (cflE.ColUID == "1470000001" || cflE.ColUID == "1474000006")
                    {
                        relatedObjectType = "4";
                    }
                }
                else
                    if (itemEvent.FormTypeEx == "1250000100" || itemEvent.FormTypeEx == "1250000102")
                {
                    if (cflE.ColUID == "1250000001")
                    {
                        relatedObjectType = "4";
                    }
                }
                else
                {
                    relatedObjectType = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID)
                    .ObjectType;
                }
                int iRelatedObjectType = 0;
                Int32.TryParse(relatedObjectType, out iRelatedObjectType);
                if (iRelatedObjectType == 4 || iRelatedObjectType == 1470000062 ||
                    (iRelatedObjectType == 73
                    && itemEvent.FormTypeEx == "139"))
                {
                    // No selected objects counts as one row. A row count that throws gives 0, and
                    // AsyncCompute then returns without doing anything.
                    int size = 0;
                    if (cflE.SelectedObjects == null)
                    {
                        size = 1; // Single choose from list.
                    }
                    else
                    {
                        try
                        {
                            size = cflE.SelectedObjects.Rows.Count;
                        }
                        catch (Exception)
                        {
                            size = 0;
                        }
                    }
                    InnerItemEventDetails pev = new InnerItemEventDetails(itemEvent);
                    pev.Size = size;
                    // A new thread is started for each selection, and this method returns before
                    // any revision has been written.
                    new Thread(AsyncCompute).Start(pev);
                }
                // Only the first selected row of the revision list is used.
                if (cflE.ChooseFromListUID == "CFL_RevisionCode" && cflE != null && cflE.SelectedObjects != null &&
                    cflE.SelectedObjects.Rows.Count > 0)
                {
                    var form = itemEvent.CurrentForm;
                    ItemRevisionsHelper.FillRevisionInMatrixRow(form, itemEvent.ItemUID, itemEvent.Row, cflE.SelectedObjects.GetValue("U_Code", 0), cflE.SelectedObjects.GetValue("U_Description", 0));
                    // Any form mode other than add is switched to update, so the changed row can
                    // be saved.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
            }
        }

        // Overload without a status filter. It returns a pair of empty strings when there are no
        // records or on any exception.
        private Tuple<string, string> GetDefaultRevision(string itemCode)
        {
            try
            {
                using (CTRecordset rs = new ItemDetailsBaseQuerties().GetValidItemRevisions("",itemCode))
                {
                    return rs.RecordCount == 0 ? Tuple.Create<string, string>("", "") : Tuple.Create(rs.Fields.Item("Code").Value, rs.Fields.Item("Description").Value);
                }
            }
            catch (Exception)
            {
            }
            return Tuple.Create<string, string>("", "");

        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        // Applies a data selector result of type Revision_CFL from a handled master form. The
        // first value's U_Code and U_Description go into the selector's row.
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (FormsWithRevision.Contains(evargs.MasterFormTypeEx) && evargs.Values != null && evargs.Type == Revision_CFL)
            {
                var values = evargs.Values;
                if (values.Count == 0)
                    return;
                SAPbouiCOM.Form form = null;
                try
                {
                    // If the form cannot be found by FormUID, the method returns without doing
                    // anything.
                    form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    // The form is selected before it is frozen. An OK-mode form is switched to
                    // update mode so the edited row can be saved.
                    form.Select();
                    form.Freeze(true);
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    var mat = form.Items.Item(evargs.ItemUID).Specific as SAPbouiCOM.Matrix;
                    mat.SetCellWithoutValidation(evargs.Row, "U_Revision", values.First().Value["U_Code"].ToString());
                    mat.SetCellWithoutValidation(evargs.Row, "U_RevisionName", values.First().Value["U_Description"].ToString());
                }
                catch (System.Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        static RevisionCodeOnSAPDocumentsEventHandler()
        {
        }

        // Gives each handler instance its own empty snapshot list.
        public RevisionCodeOnSAPDocumentsEventHandler()
        {
            tempRevisions = new List<ItemRevisionInfo>();
        }

        // Synchronous single-row variant that writes only visible revision columns. It picks the
        // item-code column inline: "1250000001" for 1250000100 and 1250000102, and "1" for every
        // other type, including 1474000001 and 1474000006.
        private void SetDefaultRevisionValues(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                var mat = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                var itemCode = (mat.GetCellSpecific((itemEvent.FormTypeEx == "1250000100" || itemEvent.FormTypeEx == "1250000102") ? "1250000001" : "1", itemEvent.Row) as SAPbouiCOM.EditText).Value;
                if (!string.IsNullOrEmpty(itemCode))
                {
                    string name = "";
                    string revision = GetDefaultRevision(itemCode, out name);
                    // The focus is read before the writes so it can be put back afterwards. A
                    // failure to put it back is ignored.
                    SAPbouiCOM.CellPosition cellpos = mat.GetCellFocus();
                    if (mat.Columns.Item("U_Revision").Visible)
                        mat.SetCellWithoutValidation(itemEvent.Row, "U_Revision", revision);
                    if (mat.Columns.Item("U_RevisionName").Visible)
                        mat.SetCellWithoutValidation(itemEvent.Row, "U_RevisionName", name);
                    try
                    {
                        mat.SetCellFocus(cellpos.rowIndex, cellpos.ColumnIndex);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (System.Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally
            {
                form.Freeze(false);
            }
        }

        // Out-parameter form of the unfiltered lookup. The name and code are both empty when there
        // are no records or any exception occurs.
        private string GetDefaultRevision(string itemCode, out string name)
        {
            try
            {
                var query = new ItemDetailsBaseQuerties();
                using (var rs = query.GetValidItemRevisions("", itemCode))
                {
                    if (rs.RecordCount == 0)
                    {
                        name = "";
                        return "";
                    }
                    var revision = rs.Fields.Item("Code").Value;
                    var desc = rs.Fields.Item("Description").Value;

                    name = desc;
                    return revision;
                }
            }
            catch (System.Exception)
            {
                name = "";
                return "";
            }
        }
    }
}
