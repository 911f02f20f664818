/*
 * Keeps a revision code and a revision name on the lines of SAP Business One document forms, in
 * the U_Revision and U_RevisionName matrix columns. Static lookups turn each handled form type
 * into its line table, its lines matrix UID and its item-code column. After an item
 * choose-from-list, a background thread fills each chosen line with the item's first valid
 * revision. After a manual edit of U_Revision, an empty or unknown code opens a data selector of
 * the item's revisions, and OnDataSelectionAfter writes the choice back. On form types 1250000100
 * and 1250000102, a combo change snapshots line revisions into tempRevisions, which
 * OnFormLoadAfter can copy onto form types 139 or 142; static flags carry choose-from-list and
 * focus state between handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.SAP.SalesOrder;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments
{
    [EnableEvent]
    [ApplyFilter(new string[] {"139", "149", "140", "133", "179", "142", "143", "182", "141", "1250000940", "940", "720", "721", "180", "60092", "181", "1250000100", "1250000102", "1470000200", "1474000006", "1474000001" })]
    partial class RevisionCodeOnSAPDocumentsEventHandler : ApplicationItemEvent
    {
        public partial class InnerItemEventDetails
        {
            /// <summary>
            /// Copies the form, row, item UID and form type out of the ref event into a plain
            /// object, so AsyncCompute can use them on another thread after the handler has
            /// returned. The caller sets Size separately to the number of rows to process.
            /// </summary>
            public InnerItemEventDetails(PItemEvent ev)
            {
                CurrentForm = ev.CurrentForm;
                Row = ev.Row;
                ItemUID = ev.ItemUID;
                FormTypeEx = ev.FormTypeEx;
            }
        }


        private partial class ItemRevisionInfo
        {
        }

        // tempRevisions starts as an empty list. OnComboSelectBefore fills it and OnFormLoadAfter
        // reads it, and those handlers still guard against null.
        public RevisionCodeOnSAPDocumentsEventHandler()
        {
            tempRevisions = new List<ItemRevisionInfo>();
        }

        // Maps a form type to the name of its document line table: "139" gives "RDR1", and both
        // "141" and "60092" give "PCH1". Form type "182" yields an empty string, and any unlisted
        // type falls back to "RDR1", so the result is never null.
        public static string GetChildTable(string FormTypeEx)
        {
            string result;

            switch (FormTypeEx)
            {
                case "139":
                    result = "RDR1";
                    break;
                case "149":
                    result = "QUT1";
                    break;
                case "140":
                    result = "DLN1";
                    break;
                case "180":
                    result = "RDN1";
                    break;
                case "181":
                    result = "RPC1";
                    break;
                case "133":
                    result = "INV1";
                    break;
                case "143":
                    result = "PDN1";
                    break;
                case "179":
                    result = "RIN1";
                    break;
                case "182":
                    result = "";
                    break;
                case "60092":
                    result = "PCH1";
                    break;
                case "142":
                    result = "POR1";
                    break;
                case "141":
                    result = "PCH1";
                    break;
                case "1250000940":
                    result = "WTQ1";
                    break;
                case "1250000100":
                case "1250000102":
                    result = "OAT1";
                    break;
                case "940":
                    result = "WTR1";
                    break;
                case "720":
                    result = "IGE1";
                    break;
                case "721":
                    result = "IGN1";
                    break;
                case "1470000200":
                    result = "PRQ1";
                    break;
                case "1474000001":
                    result = "IQR1";
                    break;
                case "1474000006":
                    result = "INC1";
                    break;
                default:
                    result = "RDR1";
                    break;
            }

            return result;
        }

        // Returns the UID of the lines matrix for a form type. "38" is used for every type not
        // named here, so "139" gives "38" while "940" gives "23". Most handlers compare ItemUID
        // with this value or fetch the matrix through it.
        public static string GetMatrixUID(string FormTypeEx)
        {
            string result = "0";

            switch (FormTypeEx)
            {
                case "1250000100":
                case "1250000102":
                    result = "1250000045";
                    break;
                case "940":
                case "1250000940":
                    result = "23";
                    break;
                case "720":
                case "721":
                    result = "13";
                    break;
                case "1474000006":
                    result = "1470000022";
                    break;
                case "1474000001":
                    result = "1470000021";
                    break;
                default:
                    result = "38";
                    break;
            }

            return result;
        }

        // After a combo selection on item 234000001 of form types 1250000100 or 1250000102, the
        // snapshot taken in OnComboSelectBefore is emptied.
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            string itemUID = itemEvent.ItemUID;
            if(itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
            {
                if(itemUID == "234000001" && tempRevisions != null)
                {
                    tempRevisions.Clear();
                }
            }
        }
        
        // Before that same combo selection takes effect, records each line's item code, revision
        // code and revision name into tempRevisions, so OnFormLoadAfter can later write them back
        // by position.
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
                    // A non-empty list is replaced rather than appended to, so an older snapshot
                    // is not mixed with this one. A null list is recreated.
                    if (tempRevisions == null || tempRevisions.Count > 0)
                        tempRevisions = new List<ItemRevisionInfo>();
                    try
                    {
                        items = form.Items;
                        item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                        matrix = item.Specific as Matrix;
                        // Rows are 1-based, and the loop stops before RowCount, so the last matrix
                        // row is not read.
                        for (int i = 1; i < matrix.RowCount; i++)
                        {
                            var itemCode = (matrix.GetCellSpecific(GetMatrixItemCodeIndex(itemEvent.FormTypeEx), i) as EditText).Value;
                            string revCode = string.Empty;
                            string revName = string.Empty;
                            // Lines without an item code add nothing, so the list length equals
                            // the number of filled rows among those read.
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                // Hidden columns are not read and leave the code or name empty in
                                // the snapshot entry.
                                if (matrix.Columns.Item("U_Revision").Visible)
                                    revCode = (matrix.GetCellSpecific("U_Revision", i) as EditText).Value;
                                if (matrix.Columns.Item("U_RevisionName").Visible)
                                    revName = (matrix.GetCellSpecific("U_RevisionName", i) as EditText).Value;
                                tempRevisions.Add(new ItemRevisionInfo { ItemCode = itemCode, RevisionCode = revCode, RevisionName = revName });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed cell read is reported, and any rows read before the failure
                        // stay in tempRevisions.
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // items, item and matrix are released in finally, whether or not a read
                        // threw.
                        Core.DI.Tools.Memory.ReleaseComObject(new object[] { matrix, item, items });
                    }
                }
            }
        }


        // When a form loads, locks the reference columns of its lines matrix. On form types 142
        // and 139 it also pastes any pending snapshot from tempRevisions onto the lines.
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Matrix matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix;
            // Form types 1474000006 and 1474000001 skip both the column locking and the restore.
            if (!(itemEvent.FormTypeEx == "1474000006" || itemEvent.FormTypeEx == "1474000001"))
            {
                // Most form types lock all four columns. 940 and 1250000940 leave U_DocNum
                // editable, and 1250000100 and 1250000102 change no column.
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
                else if (itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102")
                {
                    matrix.Columns.Item("U_DocEntry").Editable = false;
                    matrix.Columns.Item("U_ItemType").Editable = false;
                    matrix.Columns.Item("U_LineNum").Editable = false;
                }

                if (itemEvent.FormTypeEx.Equals("142", System.StringComparison.InvariantCultureIgnoreCase) || itemEvent.FormTypeEx.Equals("139", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    var itemColumnID = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                    List<string> itemsCodesLists = new List<string>();
                    // Unlike the snapshot loop, this loop runs through RowCount inclusive and
                    // collects every non-empty item code.
                    for (int i = 1; i <= matrix.RowCount; i++)
                    {
                        var itemCode = (matrix.GetCellSpecific(itemColumnID, i) as EditText).Value;
                        if (!string.IsNullOrEmpty(itemCode))
                            itemsCodesLists.Add(itemCode);
                    }

                    if (tempRevisions != null)
                    {
                        // The restore only runs when the count of filled item codes equals the
                        // snapshot size, for example 3 filled lines against 3 entries. Any other
                        // count leaves the list untouched.
                        if (itemsCodesLists.Count == tempRevisions.Count)
                        {
                            // Entries are matched by position: row i takes entry i - 1, so row 1
                            // receives tempRevisions[0]. SetCellWithoutValidation writes the value
                            // without the validation a normal edit would raise.
                            for (int i = 1; i <= matrix.RowCount; i++)
                            {
                                if (!string.IsNullOrEmpty((matrix.GetCellSpecific(itemColumnID, i) as EditText).Value))
                                {
                                    matrix.SetCellWithoutValidation(i, "U_Revision", tempRevisions[i - 1].RevisionCode);
                                    matrix.SetCellWithoutValidation(i, "U_RevisionName", tempRevisions[i - 1].RevisionName);
                                }
                            }

                            // Clearing after a restore keeps a later form load from applying the
                            // same values again.
                            tempRevisions.Clear();
                        }
                    }
                }
            }
        }

        // A press in the LinkedMor column of the lines matrix opens the operation order named by
        // the row's U_DocEntry. Bubbling is switched off even when U_DocEntry is empty, so the
        // standard link action never runs for this column.
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx) && itemEvent.ColUID == "LinkedMor")
            {
                Matrix matrix = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                // The value is trimmed, so a U_DocEntry made only of spaces counts as empty and
                // opens nothing.
                string docEntry = matrix.GetCellSpecific("U_DocEntry", itemEvent.Row).Value.Trim();
                if (!string.IsNullOrEmpty(docEntry))
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, ObjectTypes.OperationOrder);
                }
                this.SetBubbleEvent(false);
            }
        }

        // Before an item choose-from-list opens, records the form UID, form type, clicked row and
        // current matrix row count in static fields and sets IsItemsCFLOpened. Columns 1 and 3
        // qualify on any form, 1250000001 only on 1250000100 and 1250000102, and 2 only on 139.
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var evargs = itemEvent.CFL_Event;
            if (evargs.ColUID == "1" || evargs.ColUID == "3" ||
                (evargs.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000100") ||
                (evargs.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000102") ||
                (evargs.ColUID == "2" && itemEvent.FormTypeEx == "139"))
            {
                // A matching column is not enough on its own; the event must also come from this
                // form type's lines matrix.
                if (GetMatrixUID(itemEvent.FormTypeEx) == itemEvent.ItemUID)
                {
                    IsItemsCFLOpened = true;
                    SalesOrderFormId = itemEvent.FormUID;
                    SalesOrderFormType = itemEvent.FormTypeEx;
                    RowNo = itemEvent.Row;
                    RowCount = (itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx))
                        .Specific as Matrix).RowCount;
                }
            }
        }

        // On activation, relocks the reference columns. When NeedsToChangeFocus is set, it moves
        // the cell focus to ItemsCFLEventHandler.position and then resets the flags.
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Matrix matrix;
            try
            {
                // A form without the expected matrix item ends up with a null matrix instead of
                // throwing out of the handler.
                matrix = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as Matrix;
            }
            catch
            {
                matrix = null;
            }
            // Locking is skipped for 940, 1250000940, 1250000100, 1250000102, 1474000006 and
            // 1474000001, and when no matrix was found. Errors while locking are ignored.
            if (itemEvent.FormTypeEx != "940" && itemEvent.FormTypeEx != "1250000940" &&
                itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102" &&
                itemEvent.FormTypeEx != "1474000006" && itemEvent.FormTypeEx != "1474000001" &&
                matrix != null)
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
                var form = itemEvent.CurrentForm;
                try
                {
                    var items = form.Items;
                    var item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                    var myMatrix = item.Specific as Matrix;
                    try
                    {
                        // A failed focus move is ignored, so the COM releases below still run.
                        myMatrix.SetCellFocus(ItemsCFLEventHandler.position.rowIndex,
                            ItemsCFLEventHandler.position.ColumnIndex);
                    }
                    catch (Exception ex)
                    {
                    }
                    Memory.ReleaseComObject(myMatrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
                catch
                {

                }
                finally
                {
                    // finally always clears the focus request, sets RowNo to -1 and unfreezes the
                    // form, even if the matrix lookup failed. The form is not frozen anywhere in
                    // this method.
                    NeedsToChangeFocus = false;
                    RowNo = -1;
                    form.Freeze(false);
                }
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        // Receives the choice from the revision data selector opened in OnValidateAfter and writes
        // its U_Code and U_Description into the row given by evargs.Row.
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Returns without writing for master forms outside FormsWithRevision, for a null or
            // empty selection, and for any selector type other than Revision_CFL.
            if (!(FormsWithRevision.Contains(evargs.MasterFormTypeEx)))
                return;

            if (evargs.Values == null)
                return;
            else
            {
                if (evargs.Values.Count == 0)
                    return;
            }

            if (evargs.Type != Revision_CFL)
                return;
            Form form;
            try
            {
                // The form is looked up by UID through the application; if the lookup throws,
                // nothing is written.
                form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
            }
            catch
            {
                return;
            }
            try
            {
                form.Select();
                form.Freeze(true);
                // A form in OK mode is moved to update mode, so the written revision counts as a
                // change to be saved.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                var matrix = form.Items.Item(evargs.ItemUID).Specific as Matrix;
                // Only the first selected entry is used; the selector is opened with
                // MultipleSelection off.
                matrix.SetCellWithoutValidation(evargs.Row, "U_Revision", evargs.Values.First().Value["U_Code"].ToString());
                matrix.SetCellWithoutValidation(evargs.Row, "U_RevisionName", evargs.Values.First().Value["U_Description"].ToString());
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezes in finally to match the Freeze(true) above, even when a write failed.
                form.Freeze(false);
            }
        }

        // Checks a changed U_Revision cell on the lines matrix. An empty item code clears the
        // revision; an empty or unknown code opens a selector of the item's revisions; a known
        // code gets its name filled in.
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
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
                            var matrix = form.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                            // The focus is saved before cells are written, so it can be put back
                            // afterwards.
                            var cellFocus = matrix.GetCellFocus();
                            var itemCode = (matrix.GetCellSpecific(GetMatrixItemCodeIndex(itemEvent.FormTypeEx), itemEvent.Row) as EditText).Value;
                            // Without an item code, both visible revision columns are blanked and
                            // the method returns; finally still unfreezes the form.
                            if (string.IsNullOrEmpty(itemCode))
                            {
                                if (matrix.Columns.Item("U_Revision").Visible)
                                    matrix.SetCellWithoutValidation(itemEvent.Row, "U_Revision", string.Empty);
                                if (matrix.Columns.Item("U_RevisionName").Visible)
                                    matrix.SetCellWithoutValidation(itemEvent.Row, "U_RevisionName", string.Empty);
                                try
                                {
                                    matrix.SetCellFocus(cellFocus.rowIndex, cellFocus.ColumnIndex);
                                }
                                catch (Exception ex)
                                {
                                }
                                return;
                            }

                            if (matrix.Columns.Item("U_Revision").Visible)
                            {
                                var rev = (matrix.GetCellSpecific("U_Revision", itemEvent.Row) as EditText).Value;
                                // A code is accepted only if it is a key in the item's revision
                                // list. Typing a code the item does not have, or emptying the
                                // cell, opens the selector.
                                if (string.IsNullOrEmpty(rev) ||
                                    (ItemUtils.ItemDetails.GetListOfRevisonsForItem(string.Empty, itemCode).Keys.Contains(rev) == false))
                                {
                                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");
                                    // Builds the revision-list query in the dialect of the current
                                    // database: bracket quoting for MSSQL, double quotes
                                    // otherwise. Status codes ACT, BPO, ENG and OBS become
                                    // translated labels, and single quotes in the item code are
                                    // doubled, so A'B becomes A''B inside the literal.
                                    DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.MSSQL
                                        ? "SELECT T0.U_Code, T0.U_Description, CASE WHEN T0.U_Status ='ACT' THEN '{0}' WHEN T0.U_Status ='BPO' THEN '{1}' WHEN T0.U_Status ='ENG' THEN '{2}' WHEN T0.U_Status ='OBS' THEN '{3}' END FROM [@DORBEFEN_IDT1] T0 INNER JOIN [@DORBEFEN_OIDT] T1 ON T0.Code = T1.Code WHERE T1.U_ItemCode = N'{4}'"
                                        : "SELECT T0.\"U_Code\", T0.\"U_Description\", CASE WHEN T0.\"U_Status\" = 'ACT' THEN '{0}' WHEN T0.\"U_Status\" = 'BPO' THEN '{1}' WHEN T0.\"U_Status\" = 'ENG' THEN '{2}' WHEN T0.\"U_Status\" = 'OBS' THEN '{3}' END \"Status\" FROM \"@DORBEFEN_IDT1\" T0 INNER JOIN \"@DORBEFEN_OIDT\" T1 ON T0.\"Code\" = T1.\"Code\" WHERE T1.\"U_ItemCode\" = n'{4}'",
                                        Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT"),
                                        Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO"),
                                        Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG"),
                                        Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS"),
                                        itemCode.Replace("'", "''"));
                                    // Single selection only. FormUid ties the answer back to this
                                    // form, and Revision_CFL is the type that OnDataSelectionAfter
                                    // checks for.
                                    DataSelectorForm.MultipleSelection = false;
                                    DataSelectorForm.InfoMessage = "";
                                    DataSelectorForm.FormUid = FormUID;
                                    DataSelectorForm.GridCaptions = (new string[] { Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"), Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"), Translation.GetTranslatedMessage("DORBEFEN_IDT_Status") });
                                    DataSelectorForm.OpenForm(Revision_CFL, itemEvent, true);
                                }
                                else
                                {
                                    //Set Default Name
                                    var revisionName = GetRevisionName(itemCode, rev);
                                    // The name is written only when one is found and the column is
                                    // visible; a blank result leaves the existing text.
                                    if (!string.IsNullOrEmpty(revisionName) && matrix.Columns.Item("U_RevisionName").Visible)
                                    {
                                        matrix.SetCellWithoutValidation(itemEvent.Row, "U_RevisionName", revisionName);
                                        try
                                        {
                                            matrix.SetCellFocus(cellFocus.rowIndex, cellFocus.ColumnIndex);
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
        }

        // Fills one row with the item's default revision. The item code comes from column
        // 1250000001 on form types 1250000100 and 1250000102, and from column 1 otherwise.
        private void SetDefaultRevisionValues(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                var matrix = form.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                var itemCode =
                    (matrix.GetCellSpecific(
                        (itemEvent.FormTypeEx == "1250000100" || itemEvent.FormTypeEx == "1250000102")
                            ? "1250000001"
                            : "1", itemEvent.Row) as EditText).Value;
                if (!string.IsNullOrEmpty(itemCode))
                {
                    string bomName = "";
                    // When the item has no valid revision, GetDefaultRevision returns an empty
                    // code and name, which blanks both visible columns.
                    string bomRev = GetDefaultRevision(itemCode, out bomName);
                    var cell = matrix.GetCellFocus();
                    if (matrix.Columns.Item("U_Revision").Visible)
                        matrix.SetCellWithoutValidation(itemEvent.Row, "U_Revision", bomRev);
                    if (matrix.Columns.Item("U_RevisionName").Visible)
                        matrix.SetCellWithoutValidation(itemEvent.Row, "U_RevisionName", bomName);
                    try
                    {
                        matrix.SetCellFocus(cell.rowIndex, cell.ColumnIndex);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        // Returns the matrix column ID that holds the item code: 1250000001 for 1250000100 and
        // 1250000102, 1470000001 for 1474000001 and 1474000006, and 1 for every other type.
        public static string GetMatrixItemCodeIndex(string FormTypeEx)
        {
            string result = "1";
            switch (FormTypeEx)
            {
                case "1250000100":
                case "1250000102":
                    result = "1250000001";
                    break;
                case "1474000001":
                case "1474000006":
                    result = "1470000001";
                    break;
                default:
                    result = "1";
                    break;
            }
            return result;
        }

        // Thread-side variant used by AsyncCompute. It fills Size consecutive rows starting at
        // Row, so Row 5 with Size 3 handles rows 5, 6 and 7, and it can let SalesOrderEventHandler
        // fill its own columns on each line.
        private void SetDefaultRevisionValues(InnerItemEventDetails itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                // DoWeReact is decided once, before the loop. helpingParameters stays null
                // otherwise and is only used under the same flag.
                bool DoWeReact = SalesOrderEventHandler.DoWeReactOnItemCFL(itemEvent);
                SalesOrderEventHandler.NewLineAddedHelpingParameters helpingParameters = null;
                if (DoWeReact)
                {
                    helpingParameters = new SalesOrderEventHandler.NewLineAddedHelpingParameters(itemEvent);
                }
                var matrix = form.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                for (int i = 0; i < itemEvent.Size; i++)
                {
                    bool repeat = true;
                    int iter = 0;
                    // Each row is retried up to 10 times, 100 ms apart, whenever reading or
                    // writing the matrix throws. A row that succeeds, or has no item code, ends
                    // its loop by setting repeat to false.
                    while (repeat && iter < 10)
                    {
                        try
                        {
                            var itemColumnID = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                            var itemCode = (matrix.GetCellSpecific(itemColumnID, itemEvent.Row + i) as EditText).Value;
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                string bomName = "";
                                string bomRev = GetDefaultRevision(itemCode, out bomName);
                                if (string.IsNullOrEmpty(bomRev))
                                {
                                    // An item with no valid revision still has its columns set to
                                    // empty, after a status-bar message naming the item.
                                    StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoValidRevisionsForItemMessage", itemCode);
                                }
                                var cell = matrix.GetCellFocus();
                                if (matrix.Columns.Item("U_Revision").Visible)
                                    matrix.SetCellWithoutValidation(itemEvent.Row + i, "U_Revision", bomRev);
                                if (matrix.Columns.Item("U_RevisionName").Visible)
                                    matrix.SetCellWithoutValidation(itemEvent.Row + i, "U_RevisionName", bomName);
                                if (DoWeReact)
                                {
                                    // The same helper object is reused, with its row moved to the
                                    // current line before each call.
                                    helpingParameters.row = itemEvent.Row + i;
                                    SalesOrderEventHandler.NewLineAddedFillingColumnsMethod(helpingParameters);
                                }
                                try
                                {
                                    matrix.SetCellFocus(cell.rowIndex, cell.ColumnIndex);
                                }
                                catch (Exception ex)
                                {
                                }
                            }

                            repeat = false;
                        }
                        catch (Exception ex)
                        {
                            System.Threading.Thread.Sleep(100);
                            iter++;
                        }
                    }

                    // After 10 failures on one row, the remaining rows are skipped as well. With
                    // Size 3 and row 2 failing, row 3 is never filled.
                    if (iter == 10)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        // Delegates to ItemUtils with an empty third argument.
        private string GetRevisionName(string itemCode, string revCode)
        {
            return ItemUtils.GetRevisionName(itemCode, revCode, "");
        }

        // Uses the first record of the item's valid-revisions query as the default: its Code is
        // returned and its Description goes to the out name. No records, or any exception, give
        // empty strings for both, and the recordset is disposed by using.
        private string GetDefaultRevision(string itemCode, out string name)
        {
            try
            {
                using (CTRecordset rs = new ItemDetailsBaseQuerties().GetValidItemRevisions("", itemCode))
                {
                    if (rs.RecordCount == 0)
                    {
                        name = "";
                        return "";
                    }

                    // The fields are read as dynamic and assigned to string results, so they are
                    // converted at run time.
                    dynamic val = rs.Fields.Item("Code").Value;
                    dynamic nam = rs.Fields.Item("Description").Value;
                    name = nam;
                    return val;
                }
            }
            catch
            {
                name = "";
                return "";
            }
        }

        // Writes the default revision into one row. Unlike SetDefaultRevisionValues, it writes
        // both columns without checking visibility and does not freeze the form. The caller keeps
        // the matrix; only the EditText is released here.
        private void SetRevisionData(Matrix matrix, int row, string TYPEeX)
        {
            var textBox = matrix.GetCellSpecific(
                (TYPEeX == "1250000100" || TYPEeX == "1250000102")
                    ? "1250000001"
                    : "1", row) as EditText;
            string ItemCode = textBox.Value;
            if (!string.IsNullOrEmpty(ItemCode))
            {
                SAPbouiCOM.CellPosition cell = matrix.GetCellFocus();
                string bomName = "";
                string bomRev = GetDefaultRevision(ItemCode, out bomName);
                matrix.SetCellWithoutValidation(row, "U_Revision", bomRev);
                matrix.SetCellWithoutValidation(row, "U_RevisionName", bomName);
                try
                {
                    matrix.SetCellFocus(cell.rowIndex, cell.ColumnIndex);
                }
                catch (Exception ex)
                {
                }
            }
            Memory.ReleaseComObject(textBox);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only form types listed in FormsWithRevision are handled, matching the event
            // filter.
            return FormsWithRevision.Contains(itemEvent.FormTypeEx);
        }

        // Thread entry started by OnChooseFromListAfter. It waits 100 ms, then queries CSHS for
        // this form type, matrix item and the U_Revision column with Refresh Y. It stops if that
        // result has fields and Refresh equals Y; otherwise it fills defaults for the chosen rows.
        private void AsyncCompute(object itemevent)
        {
            InnerItemEventDetails iev = itemevent as InnerItemEventDetails;
            System.Threading.Thread.Sleep(100);
            var qm = new QueryManager();
            qm.SimpleTableName = "CSHS";
            qm.SetSimpleResultFields(new string[] { "Refresh" });
            qm.SetSimpleWhereFields(new string[] { "FormID", "ItemID", "ColID", "Refresh" });
            using (var formRecordset = qm.ExecuteSimpleParameters("", iev.FormTypeEx, iev.ItemUID, "U_Revision", "Y"))
            {
                // RefreshRecordFound is true when the result has no fields. Only a result that has
                // fields is checked for Y.
                bool RefreshRecordFound = (formRecordset.Fields.Count == 0);
                if (!RefreshRecordFound)
                {
                    if (formRecordset.Fields.Item("Refresh").Value == "Y")
                        return;
                }
            }
            SetDefaultRevisionValues(iev);
        }

        // After a choose-from-list closes, uses the list's object type to decide whether items
        // were picked. If so, it starts AsyncCompute on a new thread, so the revision lookups run
        // outside this event.
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent evargs = itemEvent.CFL_Event;
            string objecttype = string.Empty;
            // On forms 1474000001, 1474000006, 1250000100 and 1250000102, the type is set to 4
            // only for their item columns. Other forms take the type from the choose-from-list
            // itself.
            if (itemEvent.FormTypeEx == "1474000001" || itemEvent.FormTypeEx == "1474000006")
            {
                if (evargs.ColUID == "1470000001")
                    objecttype = "4";
                if (evargs.ColUID == "1474000006")
                    objecttype = "4";
            }
            else if (itemEvent.FormTypeEx == "1250000100" || itemEvent.FormTypeEx == "1250000102")
            {
                if (evargs.ColUID == "1250000001")
                    objecttype = "4";
            }
            else
            {
                objecttype = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID).ObjectType;
            }

            int currentForm = 0;
            // An empty or non-numeric type parses to 0 and matches no case.
            int.TryParse(objecttype, out currentForm);
            switch (currentForm)
            {
                case 4:
                case 1470000062:
                // Types 4 and 1470000062 trigger on every handled form, and 73 only on form type
                // 139.
                case 73
                when (itemEvent.FormTypeEx == "139"):
                    {
                        int rowsCount = 0;
                        // Missing selection data counts as one row, so the clicked row is still
                        // processed. Otherwise one row per selected object is used, so 4 selected
                        // items fill 4 rows from Row onward.
                        if (evargs.SelectedObjects == null)
                            rowsCount = 1;
                        else
                            rowsCount = evargs.SelectedObjects.Rows.Count;

                        var val = new InnerItemEventDetails(itemEvent)
                        {
                            Size = rowsCount
                        };
                        // The thread is started and never joined, so the handler returns at once.
                        System.Threading.Thread t = new System.Threading.Thread(AsyncCompute);
                        t.Start(val);
                        break;
                    }
            }
        }

        // Set when an item choose-from-list opens on a lines matrix; nothing in this file resets
        // it.
        public static bool IsItemsCFLOpened = false;
        public static string SalesOrderFormId = string.Empty;
        public static string SalesOrderFormType = string.Empty;
        // Also checked against the master form type in OnDataSelectionAfter.
        public static string[] FormsWithRevision = new string[] { "139", "149", "140", "133", "179", "142", "143", "182", "181", "141", "1250000940", "940", "720", "721", "180", "60092", "1250000100", "1250000102", "1470000200" , "1474000006" , "1474000001" };
        // Read and reset in OnFormActivateAfter; nothing in this file sets it to true.
        public static bool NeedsToChangeFocus = false;

    }
}
