/*
 * Keeps the revision columns U_Revision and U_RevisionName filled on the line matrix of a fixed
 * set of document form types. When items are picked through a choose-from-list,
 * OnChooseFromListAfter starts a worker thread that checks a settings table and then writes each
 * new row's default revision. When a user edits a revision, OnValidateAfter checks it against the
 * item's revisions and, if it is not among them, opens a data selector whose choice comes back
 * through OnDataSelectionAfter. GetMatrixUID and GetMatrixItemCodeIndex map a form type to the
 * matrix and item-code column that every handler reads. Revisions captured in OnComboSelectBefore
 * on two form types are written back in OnFormLoadAfter on two others through tempRevisions, and
 * static fields share choose-from-list and focus state with other handlers.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SapBoCOM = SAPbobsCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.SalesOrder;
using CylaLia.ProcessForce.UI.Events.SAP.IncomingProductionRequest;

namespace CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments
{
    [EnableEvent]
    [ApplyFilter("139", "149", "140", "133", "179", "142", "143", "182", "141", "1250000940", "940", "720", "721", "180", "60092", "181", "1250000100", "1250000102", "1470000200", "1474000006", "1474000001")]
    internal partial class RevisionCodeOnSAPDocumentsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Maps a form type to a line table name by fixed cases. "60092" and "141" both give
        /// "PCH1", "182" gives an empty string, and any type not listed falls back to "RDR1".
        /// </summary>
        public static string GetChildTable(string FormTypeEx)
        {
            switch (FormTypeEx)
            {
                case "139":
                    return "RDR1";

                case "149":
                    return "QUT1";

                case "140":
                    return "DLN1";

                case "180":
                    return "RDN1";
                case "181":
                    return "RPC1";
                case "133":
                    return "INV1";

                case "143":
                    return "PDN1";

                case "179":
                    return "RIN1";
                case "182":
                    return "";

                case "60092":
                    return "PCH1";

                case "142":
                    return "POR1";

                case "141":
                    return "PCH1";

                case "1250000940":
                    return "WTQ1";

                case "1250000100":
                case "1250000102":
                    return "OAT1";

                case "940":
                    return "WTR1";

                case "720":
                    return "IGE1";

                case "721":
                    return "IGN1";
                case "1470000200":
                    return "PRQ1";

                case "1474000001":
                    return "IQR1";

                case "1474000006":
                    return "INC1";

                default:
                    return "RDR1";
            }
        }

        /// <summary>
        /// Returns the item UID of the line matrix for a form type. Any type not listed, for
        /// example "139", gets "38", so a new form type whose matrix has another UID must be added
        /// here before the other handlers can find its rows.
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
        /// The list filled in OnComboSelectBefore is emptied once the combo selection on item
        /// "234000001" completes. Any code that reads it, such as OnFormLoadAfter, can therefore
        /// see the snapshot only if it runs between the Before and After phases of that selection.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            var itemUID = itemEvent.ItemUID;
            if (itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
            {
                if (itemUID == "234000001" && tempRevisions != null)
                {
                    tempRevisions.Clear();
                }
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = null;
            SAPbouiCOM.Item item = null;
            SAPbouiCOM.Matrix mat = null;
            var itemUID = itemEvent.ItemUID;
            if (itemEvent.FormTypeEx == "1250000102" || itemEvent.FormTypeEx == "1250000100")
            {
                if (itemUID == "234000001")
                {
                    // An empty existing list is reused, while a filled one is replaced, so every
                    // snapshot starts with no entries.
                    if (tempRevisions == null || tempRevisions.Count > 0)
                        tempRevisions = new List<ItemRevisionInfo>();
                    try
                    {
                        items = form.Items;
                        item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                        mat = item.Specific as SAPbouiCOM.Matrix;
                        // Matrix rows are 1-based. The item-code column is looked up per row
                        // through GetMatrixItemCodeIndex, so for these two form types it is
                        // "1250000001".
                        for (int i = 1; i <= mat.RowCount; i++)
                        {
                            var itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                            var itemCode = (mat.GetCellSpecific(itemCodeIndex, i) as SAPbouiCOM.EditText).Value;
                            var revisionCode = string.Empty;
                            var revisionName = string.Empty;
                            // Rows without an item code add no entry, so the list holds one entry
                            // per filled row, in row order.
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                // A hidden revision column is not read and leaves an empty string
                                // in the snapshot.
                                if (mat.Columns.Item("U_Revision").Visible)
                                    revisionCode = (mat.GetCellSpecific("U_Revision", i) as SAPbouiCOM.EditText).Value;
                                if (mat.Columns.Item("U_RevisionName").Visible)
                                    revisionName = (mat.GetCellSpecific("U_RevisionName", i) as SAPbouiCOM.EditText).Value;

                                tempRevisions.Add(new ItemRevisionInfo() { ItemCode = itemCode, RevisionCode = revisionCode, RevisionName = revisionName });
                            }
                        }
                    }
                    catch (System.Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
                    finally
                    {
                        // Runs whether or not reading failed. Any of the three may still be null
                        // if the lookup threw early.
                        Memory.ReleaseComObject(mat, item, items);
                    }
                }
            }
        }
        /// <summary>
        /// One row of the snapshot: the item code with the revision code and name it carried when
        /// the snapshot was taken.
        /// </summary>
        private class ItemRevisionInfo
        {
            public string ItemCode { get; set; }
            public string RevisionCode { get; set; }
            public string RevisionName { get; set; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The matrix is looked up before the early return, so every handled form type must
            // have an item under the UID from GetMatrixUID, or this line throws.
            var mat = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as SAPbouiCOM.Matrix;
            // These two form types get no column locking and no revision restore on load.
            if (itemEvent.FormTypeEx == "1474000006" || itemEvent.FormTypeEx == "1474000001")
                return;
            // Four form types are excluded here. On "940" and "1250000940" only U_DocNum stays
            // editable, and on "1250000100" and "1250000102" none of the four columns is locked.
            if (itemEvent.FormTypeEx != "940" && itemEvent.FormTypeEx != "1250000940" && itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102")
            {
                mat.Columns.Item("U_DocNum").Editable = false;
                mat.Columns.Item("U_DocEntry").Editable = false;
                mat.Columns.Item("U_ItemType").Editable = false;
                mat.Columns.Item("U_LineNum").Editable = false;
            }
            else
            {
                if (itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102")
                {
                    mat.Columns.Item("U_DocEntry").Editable = false;
                    mat.Columns.Item("U_ItemType").Editable = false;
                    mat.Columns.Item("U_LineNum").Editable = false;
                }
            }
            // Only these two form types receive the revisions captured by OnComboSelectBefore.
            if (itemEvent.FormTypeEx.Equals("142", StringComparison.InvariantCultureIgnoreCase)
                || itemEvent.FormTypeEx.Equals("139", StringComparison.InvariantCultureIgnoreCase))
            {
                var itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                // The first pass counts rows with an item code. For example, 3 filled rows and 3
                // snapshot entries allow the restore, while 2 filled rows and 3 entries leave
                // every cell untouched.
                List<string> lst = new List<string>();
                for (int i = 1; i <= mat.RowCount; i++)
                {
                    var itemCode = (mat.GetCellSpecific(itemCodeIndex, i) as SAPbouiCOM.EditText).Value;
                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        lst.Add(itemCode);
                    }
                }
                if (tempRevisions != null && lst.Count == tempRevisions.Count)
                {
                    for (int i = 1; i <= mat.RowCount; i++)
                    {
                        var itemCode = (mat.GetCellSpecific(itemCodeIndex, i) as SAPbouiCOM.EditText).Value;
                        if (!string.IsNullOrEmpty(itemCode))
                        {
                            // Entry i - 1 is used for matrix row i, so rows and snapshot entries
                            // are paired by row position and not by item code.
                            mat.SetCellWithoutValidation(i, "U_Revision", tempRevisions[i - 1].RevisionCode);
                            mat.SetCellWithoutValidation(i, "U_RevisionName", tempRevisions[i - 1].RevisionName);
                        }
                    }
                    // Clearing stops the same snapshot from being applied again on a later form
                    // load.
                    tempRevisions.Clear();
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Handles only the link arrow in the "LinkedMor" column of this form's line matrix.
            if (itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx) && itemEvent.ColUID == "LinkedMor")
            {
                var Mat = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                // U_DocEntry holds the entry of the document to open. A blank value opens nothing.
                string MOR = Mat.GetCellSpecific("U_DocEntry", itemEvent.Row).Value.Trim();
                if (!string.IsNullOrEmpty(MOR))
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_6", MOR, ObjectTypes.ManufacturingOrder);
                }
                // The default link action is cancelled for this column even when no form was
                // opened.
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            // Reacts to columns "1" and "3" on any handled form, to "1250000001" only on the two
            // forms whose item column it is, and to "2" only on "139".
            if (cfl.ColUID == "1" || cfl.ColUID == "3"
                || (cfl.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000100")
                || (cfl.ColUID == "1250000001" && itemEvent.FormTypeEx == "1250000102")
                || (cfl.ColUID == "2" && itemEvent.FormTypeEx == "139"))
            {
                // Only a choose-from-list raised from the line matrix itself counts. The same
                // column UIDs on other items are ignored.
                if (GetMatrixUID(itemEvent.FormTypeEx) == itemEvent.ItemUID)
                {
                    // These static values record which form, row and row count were current when
                    // the item list opened, so other handlers can read them once the selection
                    // returns.
                    IsItemsCFLOpened = true;
                    SalesOrderFormId = itemEvent.FormUID;
                    SalesOrderFormType = itemEvent.FormTypeEx;
                    RowNo = itemEvent.Row;
                    RowCount = (itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as SAPbouiCOM.Matrix).RowCount;
                }
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Matrix mat = null;
            // A form without the expected matrix leaves mat null, which skips the column locking
            // below without raising an error.
            try
            {
                mat = itemEvent.CurrentForm.Items.Item(GetMatrixUID(itemEvent.FormTypeEx)).Specific as SAPbouiCOM.Matrix;
            }
            catch
            {
            }
            // Applies the same locking as OnFormLoadAfter, again on each activation, with the two
            // "1474..." types and any form lacking the matrix also excluded.
            if (itemEvent.FormTypeEx != "940" && itemEvent.FormTypeEx != "1250000940" && itemEvent.FormTypeEx != "1250000100" && itemEvent.FormTypeEx != "1250000102"
                && itemEvent.FormTypeEx != "1474000006" && itemEvent.FormTypeEx != "1474000001" && mat != null)
            {
                try
                {
                    mat.Columns.Item("U_DocNum").Editable = false;
                    mat.Columns.Item("U_DocEntry").Editable = false;
                    mat.Columns.Item("U_ItemType").Editable = false;
                    mat.Columns.Item("U_LineNum").Editable = false;
                }
                catch
                {
                }
            }
            // The flag is set outside this file. When it is set, focus is moved to the cell stored
            // in ItemsCFLEventHandler.position.
            if (NeedsToChangeFocus)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    SAPbouiCOM.Items items = form.Items;
                    SAPbouiCOM.Item item = items.Item(GetMatrixUID(itemEvent.FormTypeEx));
                    var matrix = item.Specific as SAPbouiCOM.Matrix;
                    try
                    {
                        // A failed focus move is ignored so that the COM objects below are still
                        // released.
                        matrix.SetCellFocus(ItemsCFLEventHandler.position.rowIndex, ItemsCFLEventHandler.position.ColumnIndex);
                    }
                    catch (Exception)
                    {

                    }
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
                catch
                {
                }
                finally
                {
                    // Runs on every path, so the flag and RowNo are reset and the form is unfrozen
                    // even when the matrix lookup failed.
                    NeedsToChangeFocus = false;
                    RowNo = -1;
                    form.Freeze(false);
                }
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Only selections from the revision selector (type Revision_CFL) on one of the handled
            // form types are applied.
            if (FormsWithRevision.Contains(evargs.MasterFormTypeEx) && evargs.Values != null && evargs.Type == Revision_CFL)
            {
                var values = (SortedList<int, Dictionary<string, object>>)evargs.Values;
                // An empty selection leaves the revision cells as they were.
                if (values.Count == 0)
                    return;
                SAPbouiCOM.Form form = null;
                try
                {
                    // The form is looked up by UID because this callback carries no form object.
                    // If the form has been closed, the selection is dropped.
                    form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    form.Select();
                    form.Freeze(true);
                    // Moving the form out of OK mode marks the written values as a change the user
                    // can update.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    var mat = form.Items.Item(evargs.ItemUID).Specific as SAPbouiCOM.Matrix;
                    // Only the first selected row is applied, matching the single selection the
                    // selector is opened with in OnValidateAfter.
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the user changed a U_Revision cell in this form's line matrix.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == GetMatrixUID(itemEvent.FormTypeEx) && itemEvent.ColUID == "U_Revision")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var mat = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                    // The focused cell is saved before any write so it can be restored after
                    // SetCellWithoutValidation.
                    SAPbouiCOM.CellPosition cellpos = mat.GetCellFocus();
                    var itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                    var itemCode = (mat.GetCellSpecific(itemCodeIndex, itemEvent.Row) as SAPbouiCOM.EditText).Value;
                    // A row without an item code cannot hold a revision, so both visible revision
                    // cells are blanked and the handler returns.
                    if (string.IsNullOrEmpty(itemCode))
                    {
                        if (mat.Columns.Item("U_Revision").Visible)
                            mat.SetCellWithoutValidation(itemEvent.Row, "U_Revision", string.Empty);
                        if (mat.Columns.Item("U_RevisionName").Visible)
                            mat.SetCellWithoutValidation(itemEvent.Row, "U_RevisionName", string.Empty);
                        try
                        {
                            mat.SetCellFocus(cellpos.rowIndex, cellpos.ColumnIndex);
                        }
                        catch (Exception)
                        {

                        }
                        return;
                    }
                    if (mat.Columns.Item("U_Revision").Visible)
                    {
                        var revision = (mat.GetCellSpecific("U_Revision", itemEvent.Row) as SAPbouiCOM.EditText).Value;
                        // An empty revision, or one whose code is not a key in the item's revision
                        // list, opens the selector. A valid code only fills its name.
                        if (string.IsNullOrEmpty(revision) || !ItemUtils.ItemDetails.GetListOfRevisonsForItem(string.Empty, itemCode).Keys.Contains(revision))
                        {
                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");
                            // Builds the selector's query for the item's revisions, with each
                            // status code shown as a translated label. Quotes are written for MS
                            // SQL when that is the database type, and for the other dialect
                            // otherwise, and single quotes in the item code are doubled so it
                            // stays one string literal.
                            DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.MsSql
                                ? "SELECT T0.U_Code, T0.U_Description, CASE WHEN T0.U_Status ='ACT' THEN '{0}' WHEN T0.U_Status ='BPO' THEN '{1}' WHEN T0.U_Status ='ENG' THEN '{2}' WHEN T0.U_Status ='OBS' THEN '{3}' END FROM [@DORBEFEN_IDT1] T0 INNER JOIN [@DORBEFEN_OIDT] T1 ON T0.Code = T1.Code WHERE T1.U_ItemCode = N'{4}'"
                                : "SELECT T0.\"U_Code\", T0.\"U_Description\", CASE WHEN T0.\"U_Status\" = 'ACT' THEN '{0}' WHEN T0.\"U_Status\" = 'BPO' THEN '{1}' WHEN T0.\"U_Status\" = 'ENG' THEN '{2}' WHEN T0.\"U_Status\" = 'OBS' THEN '{3}' END \"Status\" FROM \"@DORBEFEN_IDT1\" T0 INNER JOIN \"@DORBEFEN_OIDT\" T1 ON T0.\"Code\" = T1.\"Code\" WHERE T1.\"U_ItemCode\" = n'{4}'",
                                Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT"),
                                Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO"),
                                Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG"),
                                Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS"),
                                itemCode.Replace("'", "''"));
                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = "";
                            DataSelectorForm.FormUid = FormUID;
                            DataSelectorForm.GridCaptions = new string[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"),
                                Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"),
                                Translation.GetTranslatedMessage("DORBEFEN_IDT_Status")
                            };
                            // The user's choice arrives later in OnDataSelectionAfter, which
                            // writes it into the row recorded here.
                            DataSelectorForm.OpenForm(Revision_CFL, itemEvent, true);
                        }
                        else
                        {
                            // If no name is found or the name column is hidden, the name cell
                            // keeps its old value.
                            var name = GetRevisionName(itemCode, revision);
                            if (!string.IsNullOrEmpty(name) && mat.Columns.Item("U_RevisionName").Visible)
                            {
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
                    }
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

        public RevisionCodeOnSAPDocumentsEventHandler()
        {
            // tempRevisions starts as an empty list, so OnComboSelectBefore reuses it on its first
            // run.
            tempRevisions = new List<ItemRevisionInfo>();
        }

        public static bool IsItemsCFLOpened = false;
        public static string SalesOrderFormId = string.Empty;
        public static string SalesOrderFormType = string.Empty;
        /// <summary>
        /// Holds the same form types as the ApplyFilter attribute. HandleEvent and
        /// OnDataSelectionAfter test against this array, so both lists must change together.
        /// </summary>
        public static string[] FormsWithRevision = new string[] { "139", "149", "140", "133", "179", "142", "143", "182", "181", "141", "1250000940", "940", "720", "721", "180", "60092", "1250000100", "1250000102", "1470000200", "1474000006", "1474000001" };

        /// <summary>
        /// Set outside this file and read and reset in OnFormActivateAfter.
        /// </summary>
        public static bool NeedsToChangeFocus = false;

        public partial class InnerItemEventDetails
        {
            /// <summary>
            /// Copies the form, row, item and form type out of the event so the worker thread
            /// started in OnChooseFromListAfter does not keep the event passed by ref. Size is set
            /// separately by the caller.
            /// </summary>
            public InnerItemEventDetails(PItemEvent ev)
            {
                this.CurrentForm = ev.CurrentForm;
                this.Row = ev.Row;
                this.ItemUID = ev.ItemUID;
                this.FormTypeEx = ev.FormTypeEx;
            }
        }

        /// <summary>
        /// Fills one row from the event with its default revision. The item-code column is
        /// "1250000001" for the two forms listed and "1" for every other type.
        /// </summary>
        private void SetDefaultRevisionValues(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                var mat = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                // A row without an item code is left untouched.
                var itemCode = (mat.GetCellSpecific((itemEvent.FormTypeEx == "1250000100" || itemEvent.FormTypeEx == "1250000102") ? "1250000001" : "1", itemEvent.Row) as SAPbouiCOM.EditText).Value;
                if (!string.IsNullOrEmpty(itemCode))
                {
                    string name = "";
                    string revision = GetDefaultRevision(itemCode, out name);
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

        /// <summary>
        /// Returns the UID of the item-code column in the line matrix: "1250000001" and
        /// "1470000001" for two pairs of forms, and "1" for any other type.
        /// </summary>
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

        /// <summary>
        /// Fills Size consecutive rows starting at Row. For example, Row 4 and Size 3 handle rows
        /// 4, 5 and 6. It runs on the worker thread started by AsyncCompute, so cells may not be
        /// ready yet, and each row is retried.
        /// </summary>
        private void SetDefaultRevisionValues(InnerItemEventDetails itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                // When the sales-order handler also reacts to this choose-from-list, its column
                // filling is run for each row right after the revision is written.
                var DoesItReactOnFormsCFL = SalesOrderEventHandler.DoWeReactOnItemCFL(itemEvent);
                SalesOrderEventHandler.NewLineAddedHelpingParameters newLineParameters = null;
                if (DoesItReactOnFormsCFL)
                {
                    newLineParameters = new SalesOrderEventHandler.NewLineAddedHelpingParameters(itemEvent);
                }
                var mat = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                for (int i = 0; i < itemEvent.Size; i++)
                {
                    bool stillTry = true;
                    int times = 0;
                    // Each row gets up to 10 tries, 100 ms apart, so a row waits at most about one
                    // second before the loop gives up.
                    while (stillTry && times < 10)
                    {
                        try
                        {
                            var itemCodeIndex = GetMatrixItemCodeIndex(itemEvent.FormTypeEx);
                            var itemCode = (mat.GetCellSpecific(itemCodeIndex, itemEvent.Row + i) as SAPbouiCOM.EditText).Value;
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                string name = "";
                                string revision = GetDefaultRevision(itemCode, out name);
                                // A missing default revision shows a status bar message, but the
                                // empty code and name are still written to the row.
                                if (string.IsNullOrEmpty(revision))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoValidRevisionsForItemMessage", new object[] { itemCode });
                                }
                                var cellpos = mat.GetCellFocus();
                                if (mat.Columns.Item("U_Revision").Visible)
                                    mat.SetCellWithoutValidation(itemEvent.Row + i, "U_Revision", revision);
                                if (mat.Columns.Item("U_RevisionName").Visible)
                                    mat.SetCellWithoutValidation(itemEvent.Row + i, "U_RevisionName", name);
                                if (DoesItReactOnFormsCFL)
                                {
                                    newLineParameters.row = itemEvent.Row + i;
                                    SalesOrderEventHandler.NewLineAddedFillingColumnsMethod(newLineParameters);
                                }
                                try
                                {
                                    mat.SetCellFocus(cellpos.rowIndex, cellpos.ColumnIndex);
                                }
                                catch (Exception)
                                {

                                }
                            }
                            // Reached after a successful pass, including one for a row without an
                            // item code, which ends the retries for that row.
                            stillTry = false;
                        }
                        catch (System.Exception)
                        {
                            Thread.Sleep(100);
                            times++;
                        }
                    }
                    // After a row fails all 10 tries, the rows after it are not processed.
                    if (times == 10)
                        break;
                }
            }
            catch (System.Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally
            {
                form.Freeze(false);
            }
        }

        private string GetRevisionName(string itemCode, string revCode)
        {
            // Delegates to ItemUtils with an empty string as the third argument.
            return ItemUtils.GetRevisionName(itemCode, revCode, "");
        }

        /// <summary>
        /// Returns the first row of the item's valid revisions and, through name, its description.
        /// When there are no rows or the query throws, both are empty strings, so callers cannot
        /// tell an error from an item with no revisions.
        /// </summary>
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

        /// <summary>
        /// Writes the default revision into one row without checking column visibility, then
        /// restores the focused cell. Only the EditText is released here.
        /// </summary>
        private void SetRevisionData(SAPbouiCOM.Matrix matrix, int row, string TYPEeX)
        {
            var o = matrix.GetCellSpecific((TYPEeX == "1250000100" || TYPEeX == "1250000102") ? "1250000001" : "1", row) as SAPbouiCOM.EditText;
            var itemCode = o.Value;
            if (!string.IsNullOrEmpty(itemCode))
            {
                SAPbouiCOM.CellPosition cellpos = matrix.GetCellFocus();
                string name;
                string revision = GetDefaultRevision(itemCode, out name);
                matrix.SetCellWithoutValidation(row, "U_Revision", revision);
                matrix.SetCellWithoutValidation(row, "U_RevisionName", name);
                try
                {
                    matrix.SetCellFocus(cellpos.rowIndex, cellpos.ColumnIndex);
                }
                catch (Exception)
                {

                }
            }
            Memory.ReleaseComObject(o);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits every handler in this class to the form types in FormsWithRevision.
            return FormsWithRevision.Contains(itemEvent.FormTypeEx);
        }

        /// <summary>
        /// Runs on its own thread after a 100 ms pause. It then checks table CSHS for a row
        /// matching this form type, matrix item, column "U_Revision" and Refresh "Y", and fills the
        /// default revisions when that check does not return "Y".
        /// </summary>
        private void AsyncCompute(object itemevent)
        {
            var innerItemEvent = itemevent as InnerItemEventDetails;
            Thread.Sleep(100);
            var qm = new QueryManager();
            qm.SimpleTableName = "CSHS";
            qm.SetSimpleResultFields("Refresh");
            qm.SetSimpleWhereFields("FormID", "ItemID", "ColID", "Refresh");
            using (var rs = qm.ExecuteSimpleParameters("", innerItemEvent.FormTypeEx, innerItemEvent.ItemUID, "U_Revision", "Y"))
            {
                bool Isempty = rs.Fields.Count == 0;
                if (Isempty || rs.Fields.Item("Refresh").Value != "Y")
                    SetDefaultRevisionValues(innerItemEvent);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            string ObjType = string.Empty;
            // On these two forms the object type is fixed to "4" for the two item columns. Any
            // other column leaves it empty, TryParse gives 0, and no case below matches.
            if (itemEvent.FormTypeEx == "1474000001" || itemEvent.FormTypeEx == "1474000006")
            {
                if (cfl.ColUID == "1470000001")
                {
                    ObjType = "4";
                }
                if (cfl.ColUID == "1474000006")
                {
                    ObjType = "4";
                }
            }
            else if (itemEvent.FormTypeEx == "1250000100" || itemEvent.FormTypeEx == "1250000102")
            {
                if (cfl.ColUID == "1250000001")
                {
                    ObjType = "4";
                }
            }
            else ObjType = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID).ObjectType;
            int objType = 0;
            int.TryParse(ObjType, out objType);
            switch (objType)
            {
                // oItems, 1470000062, and 73 on form "139" only, start the revision fill. Any
                // other object type does nothing.
                case (int)SAPbobsCOM.BoObjectTypes.oItems:
                case 1470000062:
                case 73 when itemEvent.FormTypeEx == "139":
                    {
                        int size = 0;
                        // With no selected objects one row is assumed, and a multi-row selection
                        // fills that many rows starting at the event row.
                        if (cfl.SelectedObjects == null)
                        {
                            size = 1;
                        }
                        else
                        {
                            size = cfl.SelectedObjects.Rows.Count;
                        }
                        var ev = new InnerItemEventDetails(itemEvent);
                        ev.Size = size;

                        // The thread is started and not awaited, so this handler returns before
                        // any revision is written.
                        System.Threading.Thread thread = new Thread(AsyncCompute);
                        thread.Start(ev);
                        break;
                    }
            }
        }
    }
}
