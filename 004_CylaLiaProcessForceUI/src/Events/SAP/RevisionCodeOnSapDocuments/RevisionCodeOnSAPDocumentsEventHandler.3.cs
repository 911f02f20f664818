/*
 * Adds revision-code handling to the item matrix of each document form type listed in the filter.
 * On form load it attaches a revision choose-from-list and locks the link columns. When items are
 * chosen it fills default revisions on a background thread. On validation it requires a revision
 * on any row that has an item code. GetMatrixUID and GetMatrixItemCodeIndex map each form type to
 * its matrix and item-code column, and every handler uses them. Static fields carry state between
 * events, so the revisions captured in OnComboSelectBefore can only be restored by an
 * OnFormLoadAfter that runs before OnComboSelectAfter clears them.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.SalesOrder;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments
{
    /// <summary>
    /// These form types repeat the FormsWithRevision array, which HandleEvent checks again, so a
    /// form type added to one list must also be added to the other.
    /// </summary>
    [ApplyFilter("721"
        , "720"
        , "1250000940"
        , "940"
        , "1470000200"
        , "1250000102"
        , "540000988"
        , "142"
        , "143"
        , "234234568"
        , "182"
        , "141"
        , "181"
        , "60092"
        , "1250000100"
        , "149"
        , "139"
        , "140"
        , "234234567"
        , "180"
        , "65308"
        , "65300"
        , "133"
        , "60090"
        , "179"
        , "60091"
        , "1474000006"
        , "1474000001")]
    [EnableEvent]
    class RevisionCodeOnSAPDocumentsEventHandler : ApplicationItemEvent
    {
        #region METHODS
        /// <summary>
        /// Returns the item UID of the document matrix for a form type. For example, "721" gives
        /// "13" and "1474000001" gives "1470000021", while any unlisted type such as "139" falls to
        /// the default "38". Handlers use it both to fetch the matrix and to test whether an
        /// event's ItemUID is that matrix.
        /// </summary>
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
        /// <summary>
        /// After combo 234000001 changes on form 1250000102 or 1250000100, the saved revisions are
        /// emptied. The list captured in OnComboSelectBefore therefore only lives for the span
        /// between the two combo events.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            string itemUid = itemEvent.ItemUID;
            if (itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
            {
                if (itemUid == "234000001")
                {
                    if (tempRevisions != null)
                    {
                        tempRevisions.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Before combo 234000001 changes on form 1250000102 or 1250000100, records the item code,
        /// revision code and revision name of each matrix row that has an item code, for
        /// OnFormLoadAfter to restore.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            string itemUid = itemEvent.ItemUID;
            if (itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
            {
                if (itemUid == "234000001")
                {
                    // A list that already holds entries is replaced rather than appended to, so
                    // each capture starts empty. The null check covers the static field never
                    // having been set.
                    if (tempRevisions == null || tempRevisions.Count > 0)
                    {
                        tempRevisions = new List<ItemRevisionInfo>();
                    }
                    Items items = null;
                    Item item = null;
                    Matrix matrix = null;
                    try
                    {
                        items = form.Items;
                        item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                        matrix = item.Specific as Matrix;

                        // Matrix rows are 1-based and this loop stops before RowCount, so with
                        // RowCount 4 it reads rows 1, 2 and 3.
                        for (int i = 1; i < matrix.RowCount; i++)
                        {
                            string matrixItemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                            string itemCode = (matrix.GetCellSpecific(matrixItemCodeIndex, i) as EditText).Value;
                            string revisionCode = string.Empty;
                            string revisionName = string.Empty;
                            // Rows with no item code are left out, so the list holds only item
                            // rows in matrix order, which is the order OnFormLoadAfter pairs them
                            // back in.
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                // A hidden revision column is not read, and its value is stored as
                                // an empty string.
                                if (matrix.Columns.Item("U_Revision").Visible == true)
                                {
                                    revisionCode = (matrix.GetCellSpecific("U_Revision", i) as EditText).Value;
                                }

                                if (matrix.Columns.Item("U_RevisionName").Visible == true)
                                {
                                    revisionName = (matrix.GetCellSpecific("U_RevisionName", i) as EditText).Value;
                                }
                                tempRevisions.Add(new ItemRevisionInfo() { ItemCode = itemCode, RevisionCode = revisionCode, RevisionName = revisionName });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The COM references are released in finally, so they are freed even when
                        // reading a cell throws.
                        Memory.ReleaseComObject(matrix, item, items);
                    }
                }
            }

        }

        /// <summary>
        /// Runs once the form has loaded: it attaches the revision choose-from-list and makes the
        /// name column read-only, locks the link columns by form type, and restores revisions
        /// captured before a combo change on forms 142 and 139.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Revision Code
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "", "U_Revision");
            ItemRevisionsHelper.SetRevisionNameColumnReadOnly(itemEvent.CurrentForm, "", "U_RevisionName");


            // For forms 1474000006 and 1474000001, only the revision list setup above applies; no
            // columns are locked and nothing is restored.
            if (itemEvent.FormTypeEx == "1474000006" || itemEvent.FormTypeEx == "1474000001")
            {
                return;
            }

            Matrix matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix;
            // Most forms lock all four link columns. Forms 940 and 1250000940 take the else branch
            // and lock three, leaving U_DocNum editable. Forms 1250000100 and 1250000102 match
            // neither branch and lock none.
            if (itemEvent.FormTypeEx != "940"
                && itemEvent.FormTypeEx != "1250000940"
                && itemEvent.FormTypeEx != "1250000100"
                && itemEvent.FormTypeEx != "1250000102")
            {
                matrix.Columns.Item("U_DocNum").Editable = false;
                matrix.Columns.Item("U_DocEntry").Editable = false;
                matrix.Columns.Item("U_ItemType").Editable = false;
                matrix.Columns.Item("U_LineNum").Editable = false;
            }
            else if (itemEvent.FormTypeEx != "1250000100"
                    && itemEvent.FormTypeEx != "1250000102")
            {
                matrix.Columns.Item("U_DocEntry").Editable = false;
                matrix.Columns.Item("U_ItemType").Editable = false;
                matrix.Columns.Item("U_LineNum").Editable = false;
            }

            // Only forms 142 and 139 restore the saved revisions.
            if ((itemEvent.FormTypeEx.Equals("142", StringComparison.InvariantCultureIgnoreCase))
                || itemEvent.FormTypeEx.Equals("139", StringComparison.InvariantCultureIgnoreCase))
            {
                string matrixItemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);

                List<string> itemCodeList = new List<string>();
                // Counts the non-empty item codes over rows 1 through RowCount, to check them
                // against the number of saved entries.
                for (int i = 1; i <= matrix.RowCount; i++)
                {
                    string itemCode = (matrix.GetCellSpecific(matrixItemCodeIndex, i) as EditText).Value;
                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        itemCodeList.Add(itemCode);
                    }
                }

                // Restoring happens only when the counts match. For example, three item rows and
                // three saved entries put entries 0, 1 and 2 into those rows in order. On a
                // mismatch nothing is written and the list is kept.
                if ((tempRevisions != null)
                    && (itemCodeList.Count == tempRevisions.Count))
                {
                    int revisionIndex = 0;
                    for (int i = 1; i <= matrix.RowCount; i++)
                    {
                        if (!string.IsNullOrEmpty((matrix.GetCellSpecific(matrixItemCodeIndex, i) as EditText).Value))
                        {
                            // Item rows are matched to the saved list in order, skipping rows
                            // without an item code; the count check above is the only guard on
                            // that.
                            matrix.SetCellWithoutValidation(i, "U_Revision", tempRevisions[revisionIndex].RevisionCode);
                            matrix.SetCellWithoutValidation(i, "U_RevisionName", tempRevisions[revisionIndex].RevisionName);
                            revisionIndex++;
                        }
                    }

                    // The list is emptied after a restore, so a later form load cannot apply the
                    // same revisions again.
                    tempRevisions.Clear();
                }
            }

        }

        /// <summary>
        /// A press on the LinkedMor link column of the document matrix opens form DORBEFEN_6 for
        /// the row's U_DocEntry as an MO object. Bubbling is cancelled even when that cell is
        /// empty, so the default link action never runs for this column.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx) && itemEvent.ColUID == "LinkedMor")
            {
                Matrix matrix = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                string linkedDocEntry = (matrix.GetCellSpecific("U_DocEntry", itemEvent.Row)).Value.Trim();
                if (!String.IsNullOrEmpty(linkedDocEntry))
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_6", linkedDocEntry, ObjectTypes.MO);

                }
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Before a choose-from-list opens, records the form and the row when the list was opened
        /// from the item column of the document matrix, and narrows the revision list to the row's
        /// item.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cfl_Event = null;
            cfl_Event = itemEvent.CFL_Event;
            // Columns "1" and "3" qualify on every form. Column "1250000001" qualifies only on
            // forms 1250000100 and 1250000102, and column "2" only on form 139.
            if ((cfl_Event.ColUID == "1")
                 || (cfl_Event.ColUID == "3")
                 || (cfl_Event.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000100")
                 || (cfl_Event.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000102")
                 || (cfl_Event.ColUID == "2" && itemEvent.FormTypeEx == "139"))  // Items
            {
                if (GetMatrixUID(itemEvent.FormTypeEx) == itemEvent.ItemUID )
                {
                    IsItemsCFLOpened = true;
                    SalesOrderFormId = itemEvent.FormUID;
                    SalesOrderFormType = itemEvent.FormTypeEx;
                    RowNo = itemEvent.Row;
                    // Keeps the row count from before the selection, so it can be compared with
                    // the count once the chosen items are added.
                    RowCount = (itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix).RowCount;
                }
            }

            // Revision Code
            if (cfl_Event.ChooseFromListUID == "CFL_RevisionCode")
            {
                // Filters the revision list by the item code in the same row, read from that
                // form's item-code column.
                ItemRevisionsHelper.SetRevisionChooseFromListConditions(itemEvent.CurrentForm, cfl_Event.ChooseFromListUID, itemEvent.ItemUID, GetMatrixItemCodeIndex(itemEvent.FormTypeEx), itemEvent.Row);
            }
        }

        /// <summary>
        /// On each activation, locks the link columns again and, when NeedsToChangeFocus is set,
        /// moves focus to the cell stored in ItemsCFLEventHandler.position.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Matrix matrix = null;
            try
            {
                // A failed matrix lookup is ignored and leaves matrix null, which skips the column
                // locking below.
                matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix;
            }
            catch { }
            // Unlike OnFormLoadAfter, this locks all four columns on every qualifying form and
            // also leaves out forms 1474000006 and 1474000001. Errors from missing columns are
            // swallowed.
            if (itemEvent.FormTypeEx != "940"
                && itemEvent.FormTypeEx != "1250000940"
                && itemEvent.FormTypeEx != "1250000100"
                && itemEvent.FormTypeEx != "1250000102"
                && itemEvent.FormTypeEx != "1474000006" && itemEvent.FormTypeEx != "1474000001"
                && matrix != null)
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

            #region Set Focus in cell after choose item from CFL
            if (NeedsToChangeFocus)
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    Items items = form.Items;
                    Item item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                    Matrix matrix1 = item.Specific as Matrix;
                    try
                    {
                        // A failure to set focus is ignored, so the COM objects below are still
                        // released.
                        matrix1.SetCellFocus(ProcessForce.UI.Events.SAP.SalesOrder.ItemsCFLEventHandler.position.rowIndex, ProcessForce.UI.Events.SAP.SalesOrder.ItemsCFLEventHandler.position.ColumnIndex);
                    }
                    catch(Exception)
                    {

                    }

                    Memory.ReleaseComObject(matrix1);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
                catch
                {
                }
                finally
                {
                    // Runs whether or not the focus change worked: it clears the flag so the move
                    // happens once, resets RowNo to -1 and unfreezes the form.
                    NeedsToChangeFocus = false;
                    RowNo = -1;
                    form.Freeze(false);
                }
            }
            #endregion
        }

        /// <summary>
        /// Blocks leaving a changed U_Revision cell empty on a row that has an item code, by
        /// showing a message with the row number and cancelling bubbling. A row with no item code
        /// passes.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged == true
                && itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                if (itemEvent.ColUID == "U_Revision")
                {
                    SAPbouiCOM.Matrix matrix = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                    String inputRevisionCode = (matrix.GetCellSpecific("U_Revision", itemEvent.Row) as SAPbouiCOM.EditText).Value;
                    string matrixItemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                    string inputItemCode = (matrix.GetCellSpecific(matrixItemCodeIndex, itemEvent.Row) as SAPbouiCOM.EditText).Value;
                    if (!string.IsNullOrEmpty(inputItemCode))
                    {
                        if (string.IsNullOrEmpty(inputRevisionCode))
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("Substitutes_RowHasntRevisionCodeFilled", itemEvent.Row);
                            SetBubbleEvent(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After a U_Revision cell changes on a row with no item code, clears that row's revision
        /// and name without validation and puts focus back, with the form frozen for the whole
        /// step.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged == true
                && itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx))
            {
                if (itemEvent.ColUID == "U_Revision")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);

                        SAPbouiCOM.Matrix matrix = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                        // Focus is read before the cells are cleared so it can be put back
                        // afterwards; if putting it back fails, the error is ignored.
                        CellPosition position = matrix.GetCellFocus();
                        string matrixItemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                        String inputItemCode = (matrix.GetCellSpecific(matrixItemCodeIndex, itemEvent.Row) as SAPbouiCOM.EditText).Value;
                        if (string.IsNullOrEmpty(inputItemCode))
                        {
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_Revision", string.Empty);
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_RevisionName", string.Empty);
                            try
                            {
                                matrix.SetCellFocus(position.rowIndex, position.ColumnIndex);
                            }
                            catch(Exception)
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
                        // Unfreezing is done in finally, so an error shown by the catch above
                        // never leaves the form frozen.
                        form.Freeze(false);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the column UID that holds the item code in a form's matrix. For example,
        /// "1250000102" gives "1250000001", "1474000006" gives "1470000001", and any other type
        /// gives "1".
        /// </summary>
        public static string GetMatrixItemCodeIndex(string FormTypeEx)
        {
            switch (FormTypeEx)
            {
                case "1250000100":
                case "1250000102":
                    return "1250000001";
                case "1474000001": case "1474000006":
                    return "1470000001";
                default:
                    return "1";
            }
        }

        /// <summary>
        /// Writes the default revision into each of Size rows starting at Row; for example, Row 5
        /// with Size 3 covers rows 5, 6 and 7. When SalesOrderEventHandler reports that the item
        /// choose-from-list should be handled, it also fills the other new-line columns for each
        /// row. The form is frozen for the whole loop.
        /// </summary>
        private void SetDefaultRevisionValues(InnerItemEventDetails itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);

                bool reactOnItemCFLEvent = SalesOrderEventHandler.DoWeReactOnItemCFL(itemEvent);
                SalesOrderEventHandler.NewLineAddedHelpingParameters parameters = null;
                if (reactOnItemCFLEvent)
                {
                    parameters = new SalesOrderEventHandler.NewLineAddedHelpingParameters(itemEvent);
                }

                Matrix matrix = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                
                for (int i = 0; i < itemEvent.Size; i++)
                {
                    bool result = true;
                    int tries = 0;
                    // Each row is retried while reading or writing throws, with a 100 ms pause
                    // between tries, for at most 10 tries.
                    while (result && tries < 10)
                    {
                        try
                        {
                            string matrixItemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                            string itemCode = (matrix.GetCellSpecific(matrixItemCodeIndex, itemEvent.Row + i) as SAPbouiCOM.EditText).Value;
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                Tuple<string, string> defaultRevision = GetDefaultRevision(itemCode);
                                // An item with no valid revision gets a status message, and empty
                                // values are still written, clearing whatever revision the row
                                // held.
                                if (string.IsNullOrEmpty(defaultRevision.Item1))
                                {
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoValidRevisionsForItemMessage", itemCode);
                                }
                                CellPosition position = null;
                                // Focus is saved and restored only when several items were chosen
                                // at once.
                                if (itemEvent.Size > 1) //only when CFL with multiselection
                                {
                                    position = matrix.GetCellFocus();
                                }
                                matrix.SetCellWithoutValidation(itemEvent.Row + i, "U_Revision", defaultRevision.Item1);
                                matrix.SetCellWithoutValidation(itemEvent.Row + i, "U_RevisionName", defaultRevision.Item2);

                                if (reactOnItemCFLEvent)
                                {
                                    parameters.row = itemEvent.Row + i;
                                    SalesOrderEventHandler.NewLineAddedFillingColumnsMethod(parameters);
                                }

                                try
                                {
                                    if (position != null)
                                    {
                                        matrix.SetCellFocus(position.rowIndex, position.ColumnIndex);
                                    }
                                }
                                catch (Exception)
                                {
                                   
                                }
                            }
                            // Marks the row as done after it is handled, including a row with no
                            // item code.
                            result = false;
                        }
                        catch (Exception)
                        {
                            System.Threading.Thread.Sleep(100);
                            tries++;
                        }
                    }
                    // After 10 failed tries on one row, the remaining rows are not processed.
                    if (tries == 10) break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing is wrapped so that a failure here cannot throw out of finally.
                try
                {
                    form.Freeze(false);
                }
                catch (Exception)
                {

                    
                }

            }
        }
        /// <summary>
        /// Returns the Code and Description of the first valid revision of the item. It returns an
        /// empty pair when there are no records or the query throws, and callers read an empty
        /// Item1 as "no valid revision".
        /// </summary>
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


        #region ASYNC SET
        /// <summary>
        /// Holds a copy of the event fields the background thread needs. Size is not set by the
        /// constructor; the caller sets it to the number of chosen rows.
        /// </summary>
        public class InnerItemEventDetails
        {
            public InnerItemEventDetails(PItemEvent ev)
            {
                CurrentForm = ev.CurrentForm;
                Row = ev.Row;
                ItemUID = ev.ItemUID;
                FormTypeEx = ev.FormTypeEx;
            }

            public SAPbouiCOM.Form CurrentForm { get; set; }
            public int Row { get; set; }
            public string ItemUID { get; set; }
            public string FormTypeEx { get; set; }
            public int Size { get; set; }
        }
        /// <summary>
        /// Runs on the thread started in OnChooseFromListAfter. After a 100 ms wait it does nothing
        /// when no rows were chosen; otherwise it fills default revisions unless the settings query
        /// returns a "Y" Refresh value.
        /// </summary>
        private void AsyncCompute(object itemevent)
        {
            InnerItemEventDetails ev = itemevent as InnerItemEventDetails;
            System.Threading.Thread.Sleep(100);
            if (ev.Size == 0)
            {
                return;
            }
            

            var qm = new QueryManager();
            qm.SimpleTableName = "CSHS";
            qm.SetSimpleResultFields("Refresh");
            qm.SetSimpleWhereFields("FormID", "ItemID", "ColID", "Refresh");

            // The values after the empty first argument line up with the where fields in order:
            // form type, matrix item UID, column "U_Revision" and "Y".
            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty,ev.FormTypeEx, ev.ItemUID, "U_Revision" ,"Y"))
            {
                // Defaults are written when the result has no fields or its Refresh value is not
                // "Y".
                if (rs.Fields.Count == 0 || rs.Fields.Item("Refresh").Value != "Y")
                {
                    SetDefaultRevisionValues(ev);
                }
            }
        } 
    #endregion

        #region CFL ACTION
        /// <summary>
        /// After a choose-from-list closes, starts default revision filling when items were chosen,
        /// and writes a chosen revision into its row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cfl_Event = null;
            cfl_Event = itemEvent.CFL_Event;
            
            string ObjectType = string.Empty;
            #region Get ObjectType
            // On forms 1474000001 and 1474000006 and on forms 1250000100 and 1250000102, the
            // object type is set to "4" only for the listed item columns. Every other form takes
            // the list's own ObjectType.
            if (itemEvent.FormTypeEx == "1474000001" || itemEvent.FormTypeEx == "1474000006")
            {
                if (cfl_Event.ColUID == "1470000001"
                    || cfl_Event.ColUID == "1474000006")
                {
                    ObjectType = "4";
                }

            }
            else if (itemEvent.FormTypeEx == "1250000100"
                    || itemEvent.FormTypeEx == "1250000102")
            {
                if (cfl_Event.ColUID == "1250000001")
                {
                    ObjectType = "4";
                }
            }
            else
            {
                ObjectType = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID).ObjectType;
            }
            #endregion
            int objectType;
            // An empty or non-numeric type parses to 0, which matches no case, so no defaults are
            // filled.
            Int32.TryParse(ObjectType, out objectType);
            switch (objectType)
            {
                case 4:
                case 1470000062:
                case 73:
                    // Type 73 goes on to fill revisions only on form 139.
                    if (objectType == 73 && itemEvent.FormTypeEx != "139") break;

                    #region SetRevisionCode
                    
                    int rowsSelected=0;
                    // A null selection counts as one row. If reading the count throws, it counts
                    // as zero, which AsyncCompute treats as nothing to do.
                    if (cfl_Event.SelectedObjects == null)
                    {
                        rowsSelected = 1;
                    }
                    else
                    {
                        try
                        {
                            rowsSelected = cfl_Event.SelectedObjects.Rows.Count;
                        }
                        catch (Exception)
                        {
                            rowsSelected = 0;
                        }                           
                    }
                    

                    InnerItemEventDetails ev = new InnerItemEventDetails(itemEvent);
                    ev.Size = rowsSelected;
                    // A new thread is started for each qualifying selection, and this handler
                    // returns without waiting for it.
                    System.Threading.Thread _Thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.AsyncCompute));
                    _Thread.Start(ev);
                   
                    #endregion
                    break;

            }

            // For the revision list, the first chosen row's U_Code and U_Description go into the
            // event row.
            if (cfl_Event.ChooseFromListUID == "CFL_RevisionCode" && cfl_Event != null && cfl_Event.SelectedObjects!=null && cfl_Event.SelectedObjects.Rows.Count > 0)
            {
                var form = itemEvent.CurrentForm;

                ItemRevisionsHelper.FillRevisionInMatrixRow(form, itemEvent.ItemUID, itemEvent.Row, cfl_Event.SelectedObjects.GetValue("U_Code", 0), cfl_Event.SelectedObjects.GetValue("U_Description", 0));
                // Switches to update mode unless the form is in add mode.
                if (form.Mode != BoFormMode.fm_ADD_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
        #endregion
        #endregion

        #region PROPERTIES

        /// <summary>
        /// These static fields are shared by every form and instance: IsItemsCFLOpened and the form
        /// ID and type are set when an item list opens from the matrix.
        /// </summary>
        public static bool IsItemsCFLOpened = false;
        public static string SalesOrderFormId = string.Empty;
        public static string SalesOrderFormType = string.Empty;
        public static bool NeedsToChangeFocus = false;
        #region Sales Order
        /// <summary>
        /// RowNo holds the row the item list was opened from and is reset to -1 after the focus
        /// change; RowCount is the matrix row count recorded at the same time.
        /// </summary>
        public static int RowNo;
        public static int RowCount;
        #endregion

        #endregion

        /// <summary>
        /// The handler takes part only for form types in FormsWithRevision.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool FormContainsRevisionCode = FormsWithRevision.Contains(itemEvent.FormTypeEx);
            return FormContainsRevisionCode;
        }
        /// <summary>
        /// Creating an instance replaces the static list, dropping any revisions captured before.
        /// </summary>
        public RevisionCodeOnSAPDocumentsEventHandler() : base()
        {
            tempRevisions = new List<ItemRevisionInfo>();
        }
        #region FIELDS
        /// <summary>
        /// Static, so one capture is shared across all forms and instances.
        /// </summary>
        private static List<ItemRevisionInfo> tempRevisions;

        private static string[] FormsWithRevision = new string[] {"721"
                                                                , "720"
                                                                , "1250000940"
                                                                , "940"
                                                                , "1470000200"
                                                                , "1250000102"
                                                                , "540000988"
                                                                , "142"
                                                                , "143"
                                                                , "234234568"
                                                                , "182"
                                                                , "141"
                                                                , "181"
                                                                , "60092"
                                                                , "1250000100"
                                                                , "149"
                                                                , "139"
                                                                , "140"
                                                                , "234234567"
                                                                , "180"
                                                                , "65308"
                                                                , "65300"
                                                                , "133"
                                                                , "60090"
                                                                , "179"
                                                                , "60091"
                                                                , "1474000006"
                                                                , "1474000001"};

        /// <summary>
        /// One captured matrix row. ItemCode is stored, but restoring pairs entries with rows by
        /// position only.
        /// </summary>
        private class ItemRevisionInfo
        {
            public string ItemCode { get; set; }
            public string RevisionCode { get; set; }
            public string RevisionName { get; set; }
        } 
        #endregion
    }
}
