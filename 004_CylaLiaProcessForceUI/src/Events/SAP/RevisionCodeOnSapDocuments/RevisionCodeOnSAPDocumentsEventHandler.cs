/*
 * Adds item revision handling to the matrices of a fixed set of document forms. Each row with an
 * item code gets a revision code and name: a default is written in the background after items are
 * picked, one can be chosen through a revision list, and an empty revision is refused. HandleEvent
 * limits the handler to those forms. GetMatrixUID and GetMatrixItemCodeIndex map a form type to
 * its matrix and item-code column, and every event method uses them. Public static fields carry
 * list-opening and focus state between events, and tempRevisions holds revisions saved on a combo
 * change until a matching form load writes them back. Background fills go through AsyncCompute,
 * which checks a settings table and then runs SetDefaultRevisionValues.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.SalesOrder;
using CylaLia.Core.UI.Attributes;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments
{
    [EnableEvent]
    [ApplyFilter(new string[] { "721", "720", "1250000940", "940", "1470000200", "1250000102", "540000988", "142", "143", "234234568", "182", "141", "181", "60092", "1250000100", "149", "139", "140", "234234567", "180", "65308", "65300", "133", "60090", "179", "60091", "1474000006", "1474000001" })]
    partial class RevisionCodeOnSAPDocumentsEventHandler : ApplicationItemEvent
    {
        // Set to true in OnChooseFromListBefore when an item-code list opens on the document
        // matrix. It is public and static, so it is shared by every form and handler instance.
        public static bool IsItemsCFLOpened = false;
        // UID of the form whose item-code list was opened last, stored with the form type next to
        // it for code that reads these statics later.
        public static string SalesOrderFormId = string.Empty;
        public static string SalesOrderFormType = string.Empty;
        // When true, OnFormActivateAfter moves focus to the cell held in
        // ItemsCFLEventHandler.position, then resets this flag to false in its finally block.
        public static bool NeedsToChangeFocus = false;

        // The same form types as the ApplyFilter attribute; HandleEvent checks them again at run
        // time.
        public static readonly string[] FormsWithRevision = new string[] { "721", "720", "1250000940", "940", "1470000200", "1250000102", "540000988", "142", "143", "234234568", "182", "141", "181", "60092", "1250000100", "149", "139", "140", "234234567", "180", "65308", "65300", "133", "60090", "179", "60091", "1474000006", "1474000001" };
        // Forms in this list accept revisions with status ACT, BPO or ENG; see
        // GetAvailableStatusesForForm.
        public static readonly string[] FormsForEngineeringAndPhasedOutRevisions = new string[] { "721", "720", "1250000940", "940", "143", "DORBEFEN_PickReceipt", "DORBEFEN_PickOrder", "DORBEFEN_PReceiptBatchS", "DORBEFEN_PReceiptSerSel" };
        // Forms in this list accept revisions with status ACT or ENG. Forms in neither list accept
        // only ACT.
        public static readonly string[] FormsForEngineeringAndRevisions = new string[] { "DORBEFEN_OBOMCode", "DORBEFEN_ManufacOrd" };

        // Revision snapshot per row, filled in OnComboSelectBefore and read in OnFormLoadAfter.
        // Because OnComboSelectAfter clears it, it holds data only between the before and after
        // phases of that combo event.
        private List<ItemRevisionInfo> tempRevisions = new List<ItemRevisionInfo>();

        // Returns the UID of the matrix that holds document lines for a form type. For example,
        // "940" gives "23", "1474000001" gives "1470000021", and any type not listed gives "38".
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

        // Empties the revision snapshot once the combo selection on the two listed form types is
        // done. A form load that runs in between can still read it.
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                var onComboSelectAfterForm = itemEvent.CurrentForm;

                var itemUID = itemEvent.ItemUID;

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
            catch (Exception)
            {

                throw;
            }
        }

        // Before the combo selection on the listed form types, saves the item code, revision code
        // and revision name of every row that has an item code.
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                var onComboSelectBeforeForm = itemEvent.CurrentForm;
                SAPbouiCOM.Matrix matrix = null;

                var itemUID = itemEvent.ItemUID;
                if (itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
                {
                    if (itemUID == "234000001")
                    {
                        // A snapshot left from an earlier event is replaced, not appended to, so
                        // the saved rows start at index 0 again.
                        if (tempRevisions == null || tempRevisions.Count > 0)
                        {
                            tempRevisions = new List<ItemRevisionInfo>();
                        }

                        SAPbouiCOM.Items items = null;
                        SAPbouiCOM.Item item = null;
                        try
                        {
                            items = onComboSelectBeforeForm.Items;
                            item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                            matrix = item.Specific as SAPbouiCOM.Matrix;

                            // Rows are 1-based. The loop ends at the row before RowCount.
                            for (int rowIndex = 1; rowIndex < matrix.RowCount; rowIndex++)
                            {
                                var itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                                var itemCodeValue = (matrix.GetCellSpecific(itemCodeIndex, rowIndex) as SAPbouiCOM.EditText).Value;

                                var revisionCodeValue = string.Empty;
                                var revisionNameValue = string.Empty;

                                if (!string.IsNullOrEmpty(itemCodeValue))
                                {
                                    // A hidden revision column is not read; that row is stored
                                    // with an empty code or name.
                                    if (matrix.Columns.Item("U_Revision").Visible)
                                    {
                                        revisionCodeValue = (matrix.GetCellSpecific("U_Revision", rowIndex) as SAPbouiCOM.EditText).Value;
                                    }

                                    if (matrix.Columns.Item("U_RevisionName").Visible)
                                    {
                                        revisionNameValue = (matrix.GetCellSpecific("U_RevisionName", rowIndex) as SAPbouiCOM.EditText).Value;
                                    }


                                    tempRevisions.Add(new ItemRevisionInfo
                                    {
                                        ItemCode = itemCodeValue,
                                        RevisionCode = revisionCodeValue,
                                        RevisionName = revisionNameValue
                                    });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A read failure is reported and not thrown. The snapshot keeps
                            // whatever rows were added before the failure.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            // The matrix, item and items COM objects are released whether or not
                            // the read succeeded.
                            Memory.ReleaseComObject(matrix, item, items);
                        }
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        // After a form loads, adds the revision chooser to U_Revision and makes U_RevisionName
        // read-only. It then locks the source-link columns and, on forms "142" and "139", writes
        // back saved revisions.
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "", "U_Revision");
                ItemRevisionsHelper.SetRevisionNameColumnReadOnly(itemEvent.CurrentForm, "", "U_RevisionName");

                // On these two form types the revision setup above is all that happens; no columns
                // are locked.
                if (itemEvent.FormTypeEx == "1474000006" || itemEvent.FormTypeEx == "1474000001")
                {
                    return;
                }

                var matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as SAPbouiCOM.Matrix;

                // Other form types lock all four link columns, "940" and "1250000940" keep
                // U_DocNum editable, and "1250000100" and "1250000102" lock none.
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

                // Only "142" and "139" take the saved revisions, and only when the number of rows
                // with an item code equals the number of saved entries.
                if (itemEvent.FormTypeEx.Equals("142", System.StringComparison.InvariantCultureIgnoreCase) ||
                    itemEvent.FormTypeEx.Equals("139", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    var itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                    var itemCodesValues = new List<string>();

                    for (int rowIndex = 1; rowIndex <= matrix.RowCount; rowIndex++)
                    {
                        var itemCodeValue = (matrix.GetCellSpecific(itemCodeIndex, rowIndex) as SAPbouiCOM.EditText).Value;

                        if (!string.IsNullOrEmpty(itemCodeValue))
                        {
                            itemCodesValues.Add(itemCodeValue);                            
                        }
                    }


                    if (tempRevisions != null && itemCodesValues.Count == tempRevisions.Count)
                    {
                        // Each filled row r takes entry r - 1. For example, with three filled rows
                        // and three saved entries, row 2 gets tempRevisions[1]. Writing without
                        // validation keeps OnValidateBefore and OnValidateAfter from running for
                        // these cells.
                        for (int rowIndex = 1; rowIndex <= matrix.RowCount; rowIndex++)
                        {
                            if (!string.IsNullOrEmpty((matrix.GetCellSpecific(itemCodeIndex, rowIndex) as SAPbouiCOM.EditText).Value))
                            {
                                matrix.SetCellWithoutValidation(rowIndex, "U_Revision", tempRevisions[rowIndex - 1].RevisionCode);
                                matrix.SetCellWithoutValidation(rowIndex, "U_RevisionName", tempRevisions[rowIndex - 1].RevisionName);
                            }
                        }

                        // The snapshot is cleared after use, so a later load of the same form
                        // types does not apply it again.
                        tempRevisions.Clear();
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        // Handles the link arrow in the "LinkedMor" column of the document matrix. It opens the
        // "DORBEFEN_6" form for the DocEntry stored in that row's U_DocEntry cell.
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx))
                {
                    if (itemEvent.ColUID == "LinkedMor")
                    {
                        var form = itemEvent.CurrentForm;
                        var matrix = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;

                        string docEntry = matrix.GetCellSpecific("U_DocEntry", itemEvent.Row).Value.Trim();

                        if (!string.IsNullOrEmpty(docEntry))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, ObjectTypes.MaterialReservation);
                        }

                        // The standard link action is cancelled even when the row has no DocEntry
                        // and nothing opens.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        // Before a list opens on the document matrix, it records the item-list context in statics.
        // For the revision list it sets conditions tied to the row's item code.
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var eventInfo = itemEvent.CFL_Event;

                // Columns "1" and "3" count on every form; "1250000001" counts only on the two
                // listed form types, and "2" only on "139".
                if ((eventInfo.ColUID == "1" ||
                    eventInfo.ColUID == "3" ||
                    (eventInfo.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000100") ||
                    (eventInfo.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000102") ||
                    (eventInfo.ColUID == "2" && itemEvent.FormTypeEx == "139")))
                {
                    if (GetMatrixUID(itemEvent.FormTypeEx) == itemEvent.ItemUID)
                    {
                        IsItemsCFLOpened = true;
                        SalesOrderFormId = itemEvent.FormUID;
                        SalesOrderFormType = itemEvent.FormTypeEx;
                        RowNo = itemEvent.Row;
                        // RowNo and RowCount record the clicked row and the matrix row count at
                        // the moment the list opened.
                        RowCount = (itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as SAPbouiCOM.Matrix).RowCount;
                    }
                }

                if (eventInfo.ChooseFromListUID == "CFL_RevisionCode")
                {
                    // The conditions are built from the item code in the same row, read from the
                    // form's item-code column.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(itemEvent.CurrentForm, eventInfo.ChooseFromListUID, itemEvent.ItemUID, GetMatrixItemCodeIndex(itemEvent.FormTypeEx), itemEvent.Row);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        // On activation, locks the link columns, restores cell focus after an item list if needed,
        // and on "1474000001" or "1474000006" starts the background revision fill once.
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var onFormActivateAfterForm = itemEvent.CurrentForm;
                var matrixUid = GetMatrixUID(itemEvent.FormTypeEx);
                SAPbouiCOM.Matrix matrix = null;

                try
                {
                    if (itemEvent.FormTypeEx != "940" && itemEvent.FormTypeEx != "1250000940" && itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102" && itemEvent.FormTypeEx != "1474000006" && itemEvent.FormTypeEx != "1474000001" && matrix == null)
                    {
                        // If the matrix cannot be found, the method returns at once; the outer
                        // finally still runs.
                        if (!TryGetMatrix(onFormActivateAfterForm, matrixUid, out matrix))
                            return;

                        // A failure while locking columns is ignored, so the focus and fill steps
                        // below still run.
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
                        try
                        {
                            if (matrix == null)
                            {
                                if (!TryGetMatrix(onFormActivateAfterForm, matrixUid, out matrix))
                                    return;
                            }

                           
                            try
                            {
                                // The row and column come from ItemsCFLEventHandler.position. A
                                // failure to focus is ignored.
                                matrix.SetCellFocus(ItemsCFLEventHandler.position.rowIndex,
                                    ItemsCFLEventHandler.position.ColumnIndex);
                            }
                            catch (Exception)
                            {
                            }

                            // The matrix is released here and the reference cleared, so later
                            // code fetches it again and the outer finally does not release it twice.
                            Memory.ReleaseComObject(matrix);
                            matrix = null;

                        }
                        catch
                        {

                        }
                        finally
                        {
                            // The flag is cleared, RowNo set to -1 and the form unfrozen even when
                            // focusing fails, so a focus change is tried at most once per flag
                            // set.
                            NeedsToChangeFocus = false;
                            RowNo = -1;
                            onFormActivateAfterForm.Freeze(false);
                        }
                    }

                    #region Fill revision code in matrix

                    if (onFormActivateAfterForm.TypeEx == "1474000001" || onFormActivateAfterForm.TypeEx == "1474000006")
                    {
                        // A stored "AddRevision" resource for this form's UniqueID marks a pending
                        // fill.
                        var resource = FormDataHolder.GetResource("AddRevision", onFormActivateAfterForm.UniqueID);

                        if (resource != null)
                        {
                            try
                            {
                                if (matrix == null)
                                {
                                    if (!TryGetMatrix(onFormActivateAfterForm, matrixUid, out matrix))
                                        return;
                                }

                                var visualRowCount = matrix.VisualRowCount;
                                // The fill covers rows 1 through VisualRowCount. A form with 5
                                // visible rows gives Row 1 and Size 5.
                                var innerItemDetails = new InnerItemEventDetails(onFormActivateAfterForm, itemEvent.FormTypeEx, matrixUid, 1, visualRowCount);
                                // The fill runs on a new thread, and this event returns without
                                // waiting for it.
                                new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(AsyncCompute)).Start(innerItemDetails);
                            }
                            catch (Exception)
                            {

                            }
                            finally
                            {
                                // The marker is cleared in finally, so a failed start does not
                                // retry on the next activation.
                                FormDataHolder.SetResource("AddRevision", onFormActivateAfterForm.UniqueID, null);
                            }
                        }
                    }

                    #endregion
                }
                finally
                {
                    // Releases the matrix if it is still held; the focus branch sets it to null
                    // after its own release.
                    Memory.ReleaseComObject(matrix);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        // Stops validation of a changed U_Revision cell when the row has an item code but the
        // revision was emptied. It shows a message with the row number.
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    if (itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx))
                    {
                        var onValidateBeforeForm = itemEvent.CurrentForm;

                        if (itemEvent.ColUID == "U_Revision")
                        {
                            var matrix = onValidateBeforeForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                            var revisionCodeValue = (matrix.GetCellSpecific("U_Revision", itemEvent.Row) as SAPbouiCOM.EditText).Value;
                            var itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);

                            if (!string.IsNullOrEmpty((matrix.GetCellSpecific(itemCodeIndex, itemEvent.Row) as SAPbouiCOM.EditText).Value) && string.IsNullOrEmpty(revisionCodeValue))
                            {
                                StatusBarTools.DisplayErrorMessage("Substitutes_RowHasntRevisionCodeFilled", itemEvent.Row);
                                SetBubbleEvent(false);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        // After a changed U_Revision cell is validated, clears the revision code and name on rows
        // with no item code. The form stays frozen while this happens.
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    if (itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx))
                    {
                        if (itemEvent.ColUID == "U_Revision")
                        {
                            var form = itemEvent.CurrentForm;

                            try
                            {
                                form.Freeze(true);
                                var matrix = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;

                                // Focus is saved first because writing the cells can move it; it
                                // is put back after the clear.
                                var positionBeforeFlush = matrix.GetCellFocus();
                                var itemCodeColumnIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);

                                if (string.IsNullOrEmpty((matrix.GetCellSpecific(itemCodeColumnIndex, itemEvent.Row) as SAPbouiCOM.EditText).Value))
                                {
                                    matrix.SetCellWithoutValidation(itemEvent.Row, "U_Revision", string.Empty);
                                    matrix.SetCellWithoutValidation(itemEvent.Row, "U_RevisionName", string.Empty);
                                    try
                                    {
                                        matrix.SetCellFocus(positionBeforeFlush.rowIndex, positionBeforeFlush.ColumnIndex);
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
                                // The form is unfrozen in finally, so an error shown above does
                                // not leave it frozen.
                                form.Freeze(false);
                            }
                        }
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        // Returns the UID of the item-code column, not a numeric index. For example, "1250000100"
        // gives "1250000001" and any type not listed gives "1".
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

        // Writes a default revision into each of itemEvent.Size rows, starting at itemEvent.Row.
        // It runs on the thread started by AsyncCompute.
        void SetDefaultRevisionValues(InnerItemEventDetails itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                var doWeReactOnItemCFL = SalesOrder.SalesOrderEventHandler.ShouldHandleItemCFL(itemEvent);
                // When the sales-order handler asks to react, the same helper parameters are
                // reused for every row, with only the row changed.
                var additionalParams = doWeReactOnItemCFL ? new SalesOrder.SalesOrderEventHandler.NewLineAddedHelpingParameters(itemEvent) : null;
                var matrix = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                for (int i = 0; i < itemEvent.Size; i++)
                {
                    var toEnd = true;
                    var counter = 0;
                    // Each row gets up to 10 tries, 100 ms apart; any exception in a try counts as
                    // one failure.
                    while (toEnd && counter < 10)
                    {
                        try
                        {
                            var itemCodeColumnIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                            var itemCode = (matrix.GetCellSpecific(itemCodeColumnIndex, itemEvent.Row + i) as SAPbouiCOM.EditText).Value;
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                // The default is the first revision allowed for this form type's
                                // statuses. When none exists, a message is shown and empty strings
                                // are still written.
                                var revision = GetDefaultRevision(itemCode, GetAvailableStatusesForForm(form.TypeEx));

                                if (string.IsNullOrEmpty(revision.Item1))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoValidRevisionsForItemMessage", itemCode);
                                }

                                CellPosition positionBeforeFlush = null;

                                // Focus is saved and restored only when more than one row is
                                // filled.
                                if (itemEvent.Size > 1)
                                {
                                    positionBeforeFlush = matrix.GetCellFocus();
                                }

                                matrix.SetCellWithoutValidation(itemEvent.Row + i, "U_Revision", revision.Item1);
                                matrix.SetCellWithoutValidation(itemEvent.Row + i, "U_RevisionName", revision.Item2);

                                if (doWeReactOnItemCFL)
                                {
                                    additionalParams.row = itemEvent.Row + i;
                                    SalesOrderEventHandler.NewLineAddedFillingColumnsMethod(additionalParams);
                                }

                                try
                                {
                                    if (positionBeforeFlush != null)
                                    {
                                        matrix.SetCellFocus(positionBeforeFlush.rowIndex, positionBeforeFlush.ColumnIndex);
                                    }
                                }
                                catch (Exception)
                                {
                                }

                            }
                            toEnd = false;
                        }
                        catch (Exception)
                        {
                            System.Threading.Thread.Sleep(100);
                            counter++;
                        }
                    }

                    // After 10 failed tries on one row the remaining rows are skipped. For
                    // example, with Size 4 and row 2 failing every try, rows 3 and 4 are not
                    // filled.
                    if (counter == 10) break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The unfreeze sits in its own try, so a failure there does not escape this
                // method.
                try
                {
                    form.Freeze(false);
                }
                catch (Exception)
                {
                }
            }
        }

        // Maps a form type to the revision statuses it allows. "940" gives ACT, BPO, ENG;
        // "DORBEFEN_ManufacOrd" gives ACT, ENG; "133" gives only ACT.
        public static List<string> GetAvailableStatusesForForm(string formTypeEx)
        {
            // The two lists are checked in order, so a type found in the first list never reaches
            // the second check.
            if (FormsForEngineeringAndPhasedOutRevisions.Any(p => p == formTypeEx))
            {
                return new List<string>
                {
                "ACT",
                "BPO",
                "ENG"
                };
            }

            if (FormsForEngineeringAndRevisions.Any(p => p == formTypeEx))
            {
                return new List<string>
                {
                "ACT",
                "ENG"
                };
            }

            return new List<string>
            {
            "ACT"
            };
        }

        // Returns the Code and Description of the first valid revision for the item and statuses.
        // It returns two empty strings when there is no record or the query throws.
        Tuple<string, string> GetDefaultRevision(string itemCode, List<string> availableStatuses)
        {
            try
            {
                using (var rs = new ItemDetailsBaseQuerties().GetValidItemRevisions("", itemCode, availableStatuses))
                {
                    return rs.RecordCount != 0 ? Tuple.Create(rs.Fields.Item("Code").Value, rs.Fields.Item("Description").Value) : Tuple.Create("", "");
                }
            }
            catch (Exception)
            {

            }

            return Tuple.Create("", "");
        }

        // Lets only the form types in FormsWithRevision reach the event methods above.
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return FormsWithRevision.Contains(itemEvent.FormTypeEx);
        }

        public partial class InnerItemEventDetails
        {
            /// <summary>
            /// Copies form, row, item UID and form type from the event. Size stays at its default
            /// until the caller sets it.
            /// </summary>
            public InnerItemEventDetails(PItemEvent ev)
            {
                CurrentForm = ev.CurrentForm;
                Row = ev.Row;
                ItemUID = ev.ItemUID;
                FormTypeEx = ev.FormTypeEx;
            }

            /// <summary>
            /// Builds details for a range of rows: firstRow is the first 1-based row and rowsCount
            /// is how many rows follow from it.
            /// </summary>
            public InnerItemEventDetails(Form form, string formTypeEx, string itemUID, int firstRow, int rowsCount)
            {
                CurrentForm = form;
                FormTypeEx = formTypeEx;
                ItemUID = itemUID;
                Row = firstRow;
                Size = rowsCount;
            }

        }

        // Thread entry point for the background fill. It waits 100 ms, returns when Size is 0, and
        // otherwise checks the CSHS table before filling.
        private void AsyncCompute(object itemevent)
        {
            var eventInfo = itemevent as InnerItemEventDetails;
            System.Threading.Thread.Sleep(100);
            if (eventInfo.Size == 0) return;

            var query = new QueryManager();
            query.SimpleTableName = "CSHS";
            query.SetSimpleResultFields("Refresh");
            // The lookup filters on an empty FormID, this form type as ItemID, "U_Revision" as
            // ColID and Refresh "Y".
            query.SetSimpleWhereFields("FormID", "ItemID", "ColID", "Refresh");

            using (var rs = query.ExecuteSimpleParameters("", eventInfo.FormTypeEx, eventInfo.ItemUID, "U_Revision", "Y"))
            {
                // When the result has fields and its Refresh value is "Y", no default is written;
                // otherwise SetDefaultRevisionValues runs.
                var ishit = rs.Fields.Count == 0;
                if (!ishit)
                {
                    if (rs.Fields.Item("Refresh").Value == "Y") return;
                }

                SetDefaultRevisionValues(eventInfo);
            }
        }

        // After a list closes, starts a background default-revision fill when item records were
        // chosen, and copies a chosen revision into the row.
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var ChooseFromListStructure = itemEvent.CFL_Event;

                var objectType = string.Empty;

                // On the listed form types the object type is set to "4" by column. On all others
                // it is read from the list's own ObjectType.
                if (itemEvent.FormTypeEx == "1474000001" || itemEvent.FormTypeEx == "1474000006")
                {
                    if (ChooseFromListStructure.ColUID == "1470000001" || ChooseFromListStructure.ColUID == "1474000006")
                    {
                        objectType = "4";
                    }
                }
                else if (itemEvent.FormTypeEx == "1250000100" || itemEvent.FormTypeEx == "1250000102")
                {
                    if (ChooseFromListStructure.ColUID == "1250000001")
                    {
                        objectType = "4";
                    }
                }
                else
                {
                    objectType = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID).ObjectType;
                }

                var isChosenItemType = false;

                int objType = 0;

                if (int.TryParse(objectType, out objType))
                {
                    // Only InventoryItem or ItemProperties objects count as item picks, and
                    // ProductTree counts only on "139".
                    if (objType == (int)ObjectTypes.InventoryItem || objType == (int)ObjectTypes.ItemProperties ||
                        (objType == (int)ObjectTypes.ProductTree && itemEvent.FormTypeEx == "139"))
                        isChosenItemType = true;
                }


                if (isChosenItemType)
                {
                    int count = 0;
                    // With no selected objects, one row is filled. When counting fails, Size is 0
                    // and AsyncCompute returns without filling.
                    if (ChooseFromListStructure.SelectedObjects == null)
                    {
                        count = 1;
                    }
                    else
                    {
                        try
                        {
                            count = GetSelectedItemsCount(ChooseFromListStructure.SelectedObjects);
                        }
                        catch (Exception)
                        {
                            count = 0;
                        }
                    }

                    var innerItemDetails = new InnerItemEventDetails(itemEvent);
                    innerItemDetails.Size = count;

                    new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(AsyncCompute)).Start(innerItemDetails);
                }

                if (ChooseFromListStructure.ChooseFromListUID == "CFL_RevisionCode")
                {
                    if (ChooseFromListStructure != null && ChooseFromListStructure.SelectedObjects != null)
                    {
                        if (ChooseFromListStructure.SelectedObjects.Rows.Count > 0)
                        {
                            var form = itemEvent.CurrentForm;
                            // Writes U_Code and U_Description from the first selected row into the
                            // clicked row.
                            ItemRevisionsHelper.FillRevisionInMatrixRow(form, itemEvent.ItemUID, itemEvent.Row, ChooseFromListStructure.SelectedObjects.GetValue("U_Code", 0), ChooseFromListStructure.SelectedObjects.GetValue("U_Description", 0));
                            // Any mode other than add is switched to update mode, so the changed
                            // revision can be saved.
                            if(form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        // Counts rows to fill: the selected rows plus the component rows of those items that are
        // sales BOMs. For example, 2 picked items where one is a sales BOM with 3 components give
        // 2 + 3 = 5.
        private int GetSelectedItemsCount(SAPbouiCOM.DataTable selectedObjects)
        {
            var items = new List<string>();
            var count = selectedObjects.Rows.Count;
            for (int row = 0; row < count; row++)
            {
                items.Add(selectedObjects.GetValue("ItemCode", row));
            }

            return count + GetItemsCountFromSalesBoms(items);
        }

        private int GetItemsCountFromSalesBoms(List<string> items)
        {
            // An empty list returns 0 without a query.
            if (!items.Any()) return 0;

            try
            {
                var rsQuery = new QueryManager();
                // The join yields one row per component line (ITT1) of a tree whose TreeType is
                // 'S' and whose code is among the picked items.
                rsQuery.CommandText = @"select Count(*) as ""Count"" from OITT T0 inner join ITT1 T1 on T0.""Code"" = T1.""Father"" where ""TreeType"" = N'S' and T0.""Code"" in (@Items)";
                rsQuery.AddParameter("Items", QueryManager.GenerateSqlInStatment(items));
                using (var rs = rsQuery.Execute())
                {
                    return rs.RecordCount == 1 ? rs.Fields.Item("Count").Value : 0;
                }
            }
            catch (Exception)
            {
                // A query failure adds nothing, so the count falls back to the selected rows
                // alone.
                return 0;
            }
        }



        // Looks up a matrix by UID. It returns false when the item is missing or is not a matrix,
        // or when any exception is thrown.
        private bool TryGetMatrix(SAPbouiCOM.Form form, string uid, out SAPbouiCOM.Matrix matrix)
        {
            matrix = null;
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item(uid);
            try
            {
                if (item == null)
                {
                    return false;
                }

                matrix = item.Specific as SAPbouiCOM.Matrix;
                if (matrix == null)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                // Only item and items are released here. A matrix that is returned stays owned by
                // the caller, which must release it.
                Memory.ReleaseComObject(item, items);
            }
            return true;
        }
    }
}
