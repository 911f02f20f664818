/*
 * Keeps revision columns ("U_Revision" and "U_RevisionName") on the line matrix of a fixed set of
 * document form types. HandleEvent admits only form types in FormsWithRevision, and GetMatrixUID
 * and GetMatrixItemCodeIndex resolve, per form type, which matrix and which item-code column to
 * work on. On form load a revision choose-from-list is attached and some columns are locked. After
 * an item choose-from-list closes, a background thread fills each new row with the item's first
 * valid revision unless a CSHS row flags the column for refresh. Validation blocks an empty
 * revision on a row that has an item and clears revisions on rows without one. For form types
 * 1250000100 and 1250000102, revisions are copied into tempRevisions before combo "234000001"
 * changes, and a form of type 142 or 139 can copy them back on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.SalesOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments
{
    [EnableEvent]
    [ApplyFilter("721", "720", "1250000940", "940", "1470000200", "1250000102", "540000988", "142", "143", "234234568", "182", "141",
        "181", "60092", "1250000100", "149", "139", "140", "234234567", "180", "65308", "65300", "133", "60090", "179", "60091", "1474000006", "1474000001")]
    internal class RevisionCodeOnSAPDocumentsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Set to true, along with the form ID, type, row and row count, when an item-code
        /// choose-from-list opens on the main matrix in OnChooseFromListBefore; this class only
        /// writes these values and never reads them.
        /// </summary>
        public static bool IsItemsCFLOpened = false;
        public static string SalesOrderFormId = string.Empty;
        public static string SalesOrderFormType = string.Empty;
        /// <summary>
        /// When true, OnFormActivateAfter puts focus back on the cell stored in
        /// ItemsCFLEventHandler.position, then resets this flag, sets RowNo to -1 and unfreezes the
        /// form.
        /// </summary>
        public static bool NeedsToChangeFocus = false;
        public static int RowNo;
        public static int RowCount;

        /// <summary>
        /// HandleEvent checks this array, so it has to stay in step with the ApplyFilter list
        /// above.
        /// </summary>
        public static string[] FormsWithRevision = new string[]
        {
            "721", "720", "1250000940", "940", "1470000200", "1250000102", "540000988", "142", "143", "234234568", "182", "141",
            "181", "60092", "1250000100", "149", "139", "140", "234234567", "180", "65308", "65300", "133", "60090", "179", "60091", "1474000006", "1474000001"
        };

        /// <summary>
        /// Snapshot of item code and revision pairs, taken in OnComboSelectBefore and copied back
        /// by position in OnFormLoadAfter, which only works if the item rows come out in the same
        /// order.
        /// </summary>
        private List<ItemRevisionInfo> tempRevisions = new List<ItemRevisionInfo>();

        /// <summary>
        /// Unlisted form types fall back to matrix "38". Every handler compares ItemUID with this
        /// value to decide whether the event came from the line matrix.
        /// </summary>
        public static string GetMatrixUID(string FormTypeEx)
        {
            return FormTypeEx switch
            {
                "1250000100" or "1250000102" => "1250000045",//SalesOrdersDown
                "940" or "1250000940" => "23",//SalesOrderProduction
                "720" or "721" => "13",//Transfer
                "1474000006" => "1470000022",//InOperationBOM - WritingStackByOperations
                "1474000001" => "1470000021",//OutOperationBOM - WritingStackByOperations
                _ => "38",
            };
        }

        /// <summary>
        /// Empties the snapshot once a selection on combo "234000001" of form type 1250000100 or
        /// 1250000102 finishes.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var currentForm = itemEvent.CurrentForm;
                string itemID = itemEvent.ItemUID;

                if (itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
                {
                    if (itemID == "234000001")
                    {
                        if (tempRevisions != null)
                        {
                            tempRevisions.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var currentForm = itemEvent.CurrentForm;
                Items items = null;
                Item item = null;
                Matrix matrix = null;
                string itemID = itemEvent.ItemUID;

                if (itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
                {
                    if (itemID == "234000001")
                    {
                        // A null list or one left over from an earlier selection is replaced, so
                        // the snapshot only holds the current rows.
                        if (tempRevisions == null || tempRevisions.Count > 0)
                        {
                            //no row has been removed by choosing a template - but some of the rows has to be removed because a new combination of - for example - bom and productionorders has been chosen.
                            tempRevisions = [];
                        }

                        try
                        {
                            items = currentForm.Items;
                            item = items.Item(GetMatrixUID(itemEvent.FormTypeEx)); //matrix
                            matrix = ((Matrix)(item.Specific));
                            // The loop stops below RowCount, so with RowCount 5 it reads rows 1 to
                            // 4 and skips the last row.
                            for (int i = 1; i < matrix.RowCount; i++)
                            {
                                string itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                                string itemCode = ((EditText)matrix.GetCellSpecific(itemCodeIndex, i)).Value;
                                string revisionCode = string.Empty;
                                string revisionName = string.Empty;
                                // Rows without an item code are skipped, so list position n
                                // matches the n-th filled row, which is what the restore in
                                // OnFormLoadAfter relies on.
                                if (!string.IsNullOrEmpty(itemCode))
                                {
                                    // A hidden revision column leaves an empty string in the
                                    // snapshot for that field.
                                    if (matrix.Columns.Item("U_Revision").Visible)
                                    {
                                        revisionCode = ((EditText)matrix.GetCellSpecific("U_Revision", i)).Value;
                                    }
                                    if (matrix.Columns.Item("U_RevisionName").Visible)
                                    {
                                        revisionName = ((EditText)matrix.GetCellSpecific("U_RevisionName", i)).Value;
                                    }
                                    tempRevisions.Add(new ItemRevisionInfo { ItemCode = itemCode, RevisionCode = revisionCode, RevisionName = revisionName });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            // The COM wrappers are released whether or not reading failed, and any
                            // failure is only shown and registered, so the combo selection still
                            // goes ahead.
                            Memory.ReleaseComObject(matrix, item, items);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The choose-from-list and the read-only name column are set up for every handled
                // form type, including the two that return on the next line.
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "", "U_Revision");
                ItemRevisionsHelper.SetRevisionNameColumnReadOnly(itemEvent.CurrentForm, "", "U_RevisionName");

                if (itemEvent.FormTypeEx == "1474000006" || itemEvent.FormTypeEx == "1474000001") return;

                var matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix;

                // The two 1474 types have already returned. All other types except 940,
                // 1250000940, 1250000100 and 1250000102 lock four columns.
                if ((itemEvent.FormTypeEx != "940" && itemEvent.FormTypeEx != "1250000940") && (itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102")
                    && (itemEvent.FormTypeEx != "1474000006" && itemEvent.FormTypeEx != "1474000001"))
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

                // Only forms of type 142 and 139 restore the snapshot. For example, 3 filled rows
                // and 3 stored entries get their revisions copied back, while 3 rows and 2 entries
                // leave the matrix unchanged.
                if (itemEvent.FormTypeEx.Equals("142", StringComparison.InvariantCultureIgnoreCase) || itemEvent.FormTypeEx.Equals("139", StringComparison.InvariantCultureIgnoreCase))
                {
                    string itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                    List<string> existsItemCodesInMatrix = new();
                    // Unlike the capture loop, this count runs through the last row (i <=
                    // RowCount).
                    for (int i = 1; i <= matrix.RowCount; i++)
                    {
                        var itemCode = ((EditText)matrix.GetCellSpecific(itemCodeIndex, i)).Value;
                        if (!string.IsNullOrEmpty(itemCode))
                        {
                            existsItemCodesInMatrix.Add(itemCode);
                        }
                    }

                    if (tempRevisions != null && existsItemCodesInMatrix.Count == tempRevisions.Count)
                    {
                        int filledRow = 0;
                        for (int i = 1; i <= matrix.RowCount; i++)
                        {
                            var itemCode = ((EditText)matrix.GetCellSpecific(itemCodeIndex, i)).Value;
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                // Copies revisions back by position: the n-th filled row gets
                                // the n-th entry of the list. The counts were checked equal just
                                // above, so empty rows in between do not shift later rows.
                                matrix.SetCellWithoutValidation(i, "U_Revision", tempRevisions[filledRow].RevisionCode);
                                matrix.SetCellWithoutValidation(i, "U_RevisionName", tempRevisions[filledRow++].RevisionName);
                            }
                        }
                        // Cleared after a restore so the same values are not written to a later
                        // form.
                        tempRevisions.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles a link press in column "LinkedMor" of the main matrix by opening the document
        /// whose DocEntry is stored in that row.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx) && itemEvent.ColUID == "LinkedMor")
                {
                    var matrix = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                    var docEntry = ((EditText)matrix.GetCellSpecific("U_DocEntry", itemEvent.Row)).Value.Trim();
                    if (!string.IsNullOrEmpty(docEntry))
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry,
                            CylaLia.ProcessForce.API.Core.ObjectTypes.MaterialOperationReceipt);
                    }
                    // The event stops here even when DocEntry is empty, so the form's own link
                    // handling never runs for this column.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListEvent = itemEvent.CFL_Event;
                // Matches item-code choose-from-lists: columns "1" and "3" on any form type,
                // "1250000001" on form types 1250000100 and 1250000102, and "2" on form type 139.
                // The ItemUID check below makes sure the list belongs to the main matrix.
                if (chooseFromListEvent.ColUID == "1" || chooseFromListEvent.ColUID == "3" ||
                    (chooseFromListEvent.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000100") ||
                    (chooseFromListEvent.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000102") ||
                    (chooseFromListEvent.ColUID == "2" && itemEvent.FormTypeEx == "139"))
                {
                    if (GetMatrixUID(itemEvent.FormTypeEx) == itemEvent.ItemUID)
                    {
                        IsItemsCFLOpened = true;
                        SalesOrderFormId = itemEvent.FormUID;
                        SalesOrderFormType = itemEvent.FormTypeEx;
                        RowNo = itemEvent.Row;

                        var matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix;
                        // The row count is stored before the choose-from-list adds any rows.
                        RowCount = matrix.RowCount;
                    }
                }

                // Before the revision list opens, its conditions are built from the item code in
                // the same row, found through the form type's item-code column.
                if (chooseFromListEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(itemEvent.CurrentForm, chooseFromListEvent.ChooseFromListUID, itemEvent.ItemUID, GetMatrixItemCodeIndex(itemEvent.FormTypeEx), itemEvent.Row);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The lookup may throw for a form without that matrix. Matrix then stays null, and
                // the column lock below is skipped.
                Matrix matrix = null;
                try
                {
                    matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix;
                }
                catch { }

                // Same column lock as in OnFormLoadAfter, repeated on each activation and
                // restricted to the types that lock all four columns. Failures are ignored.
                if (itemEvent.FormTypeEx != "940" && itemEvent.FormTypeEx != "1250000940" && itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102" 
                    && itemEvent.FormTypeEx != "1474000006" && itemEvent.FormTypeEx != "1474000001" && matrix != null)
                {
                    try
                    {
                        matrix.Columns.Item("U_DocNum").Editable = false;
                        matrix.Columns.Item("U_DocEntry").Editable = false;
                        matrix.Columns.Item("U_ItemType").Editable = false;
                        matrix.Columns.Item("U_LineNum").Editable = false;
                    }
                    catch { }
                }

                if (NeedsToChangeFocus)
                {
                    var currentForm = itemEvent.CurrentForm;
                    try
                    {
                        Items items = currentForm.Items;
                        Item item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                        var matrix2 = item.Specific as Matrix;
                        try
                        {
                            // The target cell comes from ItemsCFLEventHandler.position. If it no
                            // longer exists, the exception is swallowed and cleanup still runs.
                            matrix2.SetCellFocus(ItemsCFLEventHandler.position.rowIndex, ItemsCFLEventHandler.position.ColumnIndex);
                        }
                        catch (Exception)
                        {
                        }

                        Memory.ReleaseComObject(matrix2);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }
                    catch
                    {

                    }
                    finally
                    {
                        NeedsToChangeFocus = false;
                        RowNo = -1;
                        // Unfreezes the form whether or not focus could be restored.
                        currentForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Blocks leaving a changed revision cell empty on a row that has an item code. The message
        /// gets the row number, and SetBubbleEvent(false) keeps the cell from validating.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx))
                {
                    var currentForm = itemEvent.CurrentForm;
                    if (itemEvent.ColUID == "U_Revision")
                    {
                        Matrix matrix = currentForm.Items.Item(itemEvent.ItemUID).Specific as Matrix;

                        string currentRevision = ((EditText)matrix.GetCellSpecific("U_Revision", itemEvent.Row)).Value;
                        var itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                        if (!string.IsNullOrEmpty(((EditText)matrix.GetCellSpecific(itemCodeIndex, itemEvent.Row)).Value) && string.IsNullOrEmpty(currentRevision))
                        {
                            StatusBarTools.DisplayErrorMessage("Substitutes_RowHasntRevisionCodeFilled", itemEvent.Row);
                            SetBubbleEvent(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a changed "U_Revision" cell on the main matrix gets here.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx)
                    && itemEvent.ColUID == "U_Revision")
                {
                    var currentForm = itemEvent.CurrentForm;
                    try
                    {
                        currentForm.Freeze(true);
                        Matrix matrix = currentForm.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                        // Focus is read before the cells are cleared, so it can be put back
                        // afterwards.
                        CellPosition initialCellFocus = matrix.GetCellFocus();

                        string itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                        // A revision has no meaning without an item, so a row with an empty item
                        // code has its revision and revision name cleared without firing
                        // validation again.
                        if (string.IsNullOrEmpty(((EditText)matrix.GetCellSpecific(itemCodeIndex, itemEvent.Row)).Value))
                        {
                            if (matrix.Columns.Item("U_Revision").Visible)
                            {
                                matrix.SetCellWithoutValidation(itemEvent.Row, "U_Revision", string.Empty);
                            }
                            if (matrix.Columns.Item("U_RevisionName").Visible)
                            {
                                matrix.SetCellWithoutValidation(itemEvent.Row, "U_RevisionName", string.Empty);
                            }
                            try
                            {
                                matrix.SetCellFocus(initialCellFocus.rowIndex, initialCellFocus.ColumnIndex);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The freeze at the start is always paired with this unfreeze, even when
                        // an error is registered.
                        currentForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the column UID that holds the item code, used with the matrix from GetMatrixUID.
        /// Any unlisted type uses "1".
        /// </summary>
        public static string GetMatrixItemCodeIndex(string FormTypeEx)
        {
            return FormTypeEx switch
            {
                "1250000100" or "1250000102" => "1250000001",//SalesOrdersDown
                "1474000001" or "1474000006"  => "1470000001",//InOperationBOM / OutOperationBom
                _ => "1",
            };
        }

        /// <summary>
        /// Runs on the worker thread that AsyncCompute starts. It walks the Size rows that begin at
        /// itemEvent.Row, so Row 5 with Size 3 covers rows 5, 6 and 7, and writes each row's
        /// default revision.
        /// </summary>
        private void SetDefaultRevisionValues(InnerItemEventDetails itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // When the sales order handler reacts to this choose-from-list, its column-filling
                // method also runs once for each row processed here.
                bool isSalesOrderCFL = SalesOrderEventHandler.DoWeReactOnItemCFL(itemEvent);
                SalesOrderEventHandler.NewLineAddedHelpingParameters newLineAddedHelpingParameters = null;
                if (isSalesOrderCFL)
                {
                    newLineAddedHelpingParameters = new SalesOrderEventHandler.NewLineAddedHelpingParameters(itemEvent);
                }

                var matrix = currentForm.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                for (int i = 0; i < itemEvent.Size; i++)
                {
                    bool isNotComplete = true;

                    // Counts failed attempts on the current row. A failure of any kind waits 100
                    // ms and retries, up to 10 times.
                    int dialogProtection = 0;

                    while (isNotComplete && dialogProtection < 10)
                    {
                        try
                        {
                            string itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                            string itemCode = ((EditText)matrix.GetCellSpecific(itemCodeIndex, itemEvent.Row + i)).Value;
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                string itemRevisionCode = GetDefaultRevision(itemCode);
                                // With no valid revision a message is shown, and the empty code is
                                // still written to the cell below.
                                if (string.IsNullOrEmpty(itemRevisionCode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoValidRevisionsForItemMessage", itemCode);
                                }

                                var cellFocus = matrix.GetCellFocus();

                                if (matrix.Columns.Item("U_Revision").Visible)
                                {
                                    ((EditText)matrix.GetCellSpecific("U_Revision", itemEvent.Row + i)).Value = itemRevisionCode;
                                }

                                if (isSalesOrderCFL)
                                {
                                    newLineAddedHelpingParameters.row = itemEvent.Row + i;
                                    SalesOrderEventHandler.NewLineAddedFillingColumnsMethod(newLineAddedHelpingParameters);
                                }

                                try
                                {
                                    matrix.SetCellFocus(cellFocus.rowIndex, cellFocus.ColumnIndex);
                                }
                                catch (Exception) { }
                            }
                            // Also reached for a row with an empty item code, so that row is
                            // skipped without any retry.
                            isNotComplete = false;
                        }
                        catch (Exception)
                        {
                            System.Threading.Thread.Sleep(100);
                            ++dialogProtection;
                        }
                    }

                    // After 10 failures on one row, the remaining rows are given up on too.
                    if (dialogProtection == 10)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns the Code field of the first row from GetValidItemRevisions, or an empty string
        /// when no row comes back or the query throws.
        /// </summary>
        private string GetDefaultRevision(string itemCode)
        {
            try
            {
                using CTRecordset recordSet = new API.Queries.ItemDetails.ItemDetailsBaseQuerties().GetValidItemRevisions("", itemCode);
                return recordSet.RecordCount == 0 ? "" : recordSet.Fields.Item("Code").Value;
            }
            catch (Exception) { }

            return "";
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from form types outside FormsWithRevision are not handled.
            return FormsWithRevision.Contains(itemEvent.FormTypeEx);
        }

        /// <summary>
        /// Thread entry point, so it takes an object and casts it. It waits 100 ms, does nothing
        /// when Size is 0, and then looks in table CSHS for a row matching this form type, item and
        /// the "U_Revision" column with Refresh "Y".
        /// </summary>
        private void AsyncCompute(object itemevent)
        {
            var itemEvent = itemevent as InnerItemEventDetails;

            System.Threading.Thread.Sleep(100);

            if (itemEvent.Size == 0) return;

            QueryManager forceRefreshQueryManager = new QueryManager();
            forceRefreshQueryManager.SimpleTableName = "CSHS";
            forceRefreshQueryManager.SetSimpleResultFields("Refresh");
            forceRefreshQueryManager.SetSimpleWhereFields("FormID", "ItemID", "ColID", "Refresh");
            using var recordSet = forceRefreshQueryManager.ExecuteSimpleParameters("", [itemEvent.FormTypeEx, itemEvent.ItemUID, "U_Revision", "Y"]);
            var isEmpty = recordSet.Fields.Count == 0;
            // Defaults are written unless the query returns a Refresh field equal to "Y".
            if (isEmpty || recordSet.Fields.Item("Refresh").Value != "Y")
            {
                SetDefaultRevisionValues(itemEvent);
            }
        }

        /// <summary>
        /// Copies the form, row, item and form type out of the ref event, so the worker thread can
        /// use them after the handler returns. Size is set on its own by the caller.
        /// </summary>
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
        }

        private class ItemRevisionInfo
        {
            public string ItemCode { get; set; }
            public string RevisionCode { get; set; }
            public string RevisionName { get; set; }
        }

        /// <summary>
        /// Decides whether the closed list picked items and, if so, hands the rows to a background
        /// thread. It also writes a chosen revision into the row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListEvent = itemEvent.CFL_Event;
                var objectType = string.Empty;

                // On these form types the item lists are recognised by column, and their object
                // type is taken as "4" without reading the list. On all other types the object
                // type comes from the choose-from-list itself.
                if (itemEvent.FormTypeEx == "1474000001" || itemEvent.FormTypeEx == "1474000006")
                {
                    if (chooseFromListEvent.ColUID == "1470000001" || chooseFromListEvent.ColUID == "1474000006")
                    {
                        objectType = "4";
                    }
                }
                else if (itemEvent.FormTypeEx == "1250000100" || itemEvent.FormTypeEx == "1250000102")
                {
                    if (chooseFromListEvent.ColUID == "1250000001")
                    {
                        objectType = "4";
                    }
                }
                else
                {
                    objectType = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID).ObjectType;
                }

                int intObjectType = 0;
                // A non-numeric or empty object type parses to 0, which matches no case, so no
                // thread is started.
                int.TryParse(objectType, out intObjectType);
                switch (intObjectType)
                {
                    case 4:
                    case 1470000062:
                    // The when guard applies only to 73, so 4 and 1470000062 match on any handled
                    // form type while 73 matches only on form 139.
                    case 73
                        when itemEvent.FormTypeEx == "139":
                        {
                            int rowsCount = 0;
                            if (chooseFromListEvent.SelectedObjects == null)
                            {
                                // With no selection object, one row is assumed. If reading the
                                // rows throws, Size is 0 and AsyncCompute returns at once.
                                rowsCount = 1;
                            }
                            else
                            {
                                try
                                {
                                    rowsCount = chooseFromListEvent.SelectedObjects.Rows.Count;
                                }
                                catch (Exception)
                                {
                                    rowsCount = 0;
                                }
                            }

                            var innerItemEventDetails = new InnerItemEventDetails(itemEvent);
                            innerItemEventDetails.Size = rowsCount;
                            // A new thread starts for each qualifying choose-from-list, and this
                            // handler returns without waiting for it.
                            new System.Threading.Thread(AsyncCompute).Start(innerItemEventDetails);
                        }
                        break;
                }

                if (chooseFromListEvent.ChooseFromListUID == "CFL_RevisionCode" && chooseFromListEvent != null
                && chooseFromListEvent.SelectedObjects != null && chooseFromListEvent.SelectedObjects.Rows.Count > 0)
                {
                    var form = itemEvent.CurrentForm;
                    // Only the first selected row's U_Code and U_Description go into the event's
                    // row.
                    ItemRevisionsHelper.FillRevisionInMatrixRow(form, itemEvent.ItemUID, itemEvent.Row, chooseFromListEvent.SelectedObjects.GetValue("U_Code", 0), chooseFromListEvent.SelectedObjects.GetValue("U_Description", 0));

                    // Forms in add mode stay in add mode. Any other mode is switched to update
                    // mode so the change can be saved.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
