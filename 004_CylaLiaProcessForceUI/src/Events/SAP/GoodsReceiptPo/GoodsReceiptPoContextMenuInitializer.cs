/*
 * Builds the right-click menu for form type 143. The constructor registers three entries with a
 * ContextMenuManager, each paired with a guard that decides whether it appears; the two dynamic
 * entries also get a function that builds a per-row UID. On right-click, the before handler lets
 * the manager run, adds matrix menus through its CreationManager, finalizes the menu and disables
 * menu 5896, and the after handler passes control back to the manager. Both row UIDs and the
 * existing-test check depend on GetItemCodeRowNumber, which counts rows but skips those flagged
 * "T" in column 257.
 */
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using IUDOBean = CylaLia.ProcessForce.API.Core.IUDOBean;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using Tools = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    [EnableEvent("143")]
    partial class GoodsReceiptPoContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Built once in the constructor and reused by every right-click handled on this form type.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        public GoodsReceiptPoContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, CreateQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasData, GetMatrixMenuCreateRowUid), 0);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, OpenExsitingQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasQCTData, GetMatrixMenuOpenRowUid), 0);
            _contextMenuManager.Add(new ContextMenuItem(CreateVehicleInspectionMenuUID, CreateVehicleInspectionMenuUID, ContextMenuType.String, ContextMenuItemType.Static, VehicalInspectionGuard, null), 0);
        }
        /// <summary>
        /// UIDs take the form menuUID|formUID|n, so one entry gets a distinct UID per form and per
        /// counted row; n is 0 when the clicked row is flagged "T".
        /// </summary>
        private string GetMatrixMenuOpenRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{OpenExsitingQualityControlTestMenuUID}|{eventInfo.FormUID}|{GetItemCodeRowNumber(eventInfo)}";
        }
        private string GetMatrixMenuCreateRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{CreateQualityControlTestMenuUID}|{eventInfo.FormUID}|{GetItemCodeRowNumber(eventInfo)}";
        }

        /// <summary>
        /// Converts the clicked visual row into a count of rows, up to and including it, whose
        /// column 257 cell is not "T". Example: row 1 is "T" and rows 2 and 3 are not, so selecting
        /// row 3 gives 2, while selecting row 1 gives 0. If the selected row lies beyond
        /// VisualRowCount, every non-"T" row is counted.
        /// </summary>
        private int GetItemCodeRowNumber(PContextMenuInfo eventInfo)
        {

            var items = eventInfo.CurrentForm.Items;
            Item matrixM = items.Item(eventInfo.ItemUID);

            Matrix matrix = matrixM.Specific as Matrix;

            var column = matrix.Columns.Item("257");
            var selectedRow = eventInfo.Row;
            var retValue = 0;
            try
            {
                for (int i = 1; i <= matrix.VisualRowCount; i++)
                {
                    var cell = column.Cells.Item(i);
                    // The cell editor's type is not cast, so dynamic is used to read its Value.
                    dynamic d = cell.Specific;
                    try
                    {
                        if (d.Value == "T")
                        {
                            if (i == selectedRow)
                            {
                                retValue = 0;
                                break;
                            }
                            continue;
                        }
                    }
                    finally
                    {
                        // Runs on continue and break as well, so each cell is released on every
                        // iteration.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(d, cell);
                    }
                    retValue++;
                    if (i == selectedRow)
                    {
                        break;
                    }
                }

                return retValue;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column, matrix, matrixM, items);
            }
        }
        private bool HasData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Both quality-control entries apply only to right-clicks on item 38.
            if (eventInfo.ItemUID != "38")
                return false;

            var items = form.Items;
            Item doc_typeM = items.Item("81");
            ComboBox doc_type = doc_typeM.Specific as ComboBox;



            try
            {
                int doc_typeValue = -1;
                // TryParse sets the value to 0 when parsing fails, so an empty or non-numeric
                // combo value leaves the entry shown.
                Int32.TryParse(doc_type.Value.TrimEnd(), out doc_typeValue);
                return doc_typeValue != 6; // not from Process Confirmation
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(doc_type, doc_typeM, items);
            }
        }
        private bool HasQCTData(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID != "38")
                return false;

            var items = form.Items;
            Item doc_typeM = items.Item("81");
            ComboBox doc_type = doc_typeM.Specific as ComboBox;
            var ds = form.DataSources;
            var DBDS = ds.DBDataSources;
            var DBD = DBDS.Item("PDN1");
            try
            {
                // The count is 1-based, so selectedRow-1 indexes PDN1. A "T" row yields 0 and is
                // rejected by the selectedRow > 0 check below.
                var selectedRow = GetItemCodeRowNumber(eventInfo);
                int doc_typeValue = -1;
                Int32.TryParse(doc_type.Value.TrimEnd(), out doc_typeValue);
                if (doc_typeValue != 6 && (selectedRow -1) < DBD.Size && selectedRow > 0) // not from Process Confirmation
                {
                    var itemCode = DBD.GetValue("ItemCode",selectedRow-1).ToString();
                    int docentry = -1;
                    int.TryParse(DBD.GetValue("DocEntry", selectedRow - 1).ToString(), out docentry);
                    // The lookup runs only when DocEntry parses to a positive number and ItemCode
                    // is non-empty; otherwise the entry is hidden.
                    if(docentry > 0 && !string.IsNullOrEmpty(itemCode))
                        return QualityControlTestTools.QCTestExistsForTransactionType(itemCode,docentry, "PG", 0);
                    return false;
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DBD,DBDS,ds,doc_type, doc_typeM, items);
            }
        }
        /// <summary>
        /// Shown only for right-clicks on items other than 38, the opposite of the quality-control
        /// guards.
        /// </summary>
        private bool VehicalInspectionGuard(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID != "38";

        }
        /// <summary>
        /// Called right before rightclick in SBO will happen. Allows to add functionality to the rightclick menu.
        /// </summary>
        /// <param name="eventInfo">provides full information about type of call.</param>
        /// <param name="BubbleEvent">Can this event be bubbled in SBO events queue</param>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "143")
            {
                var formGrp = eventInfo.CurrentForm;

                // The manager handles the right-click first, matrix menus are then added through
                // its CreationManager, and FinalInitializeMenu runs last.
                _contextMenuManager.BeforeRightClickEx(formGrp, eventInfo, null);
                // The matrix collection is static state, filled lazily on the first right-click
                // handled here.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                MatrixContextMenuManager.InitializeContextMenuEx(formGrp.TypeEx, eventInfo, _contextMenuManager.CreationManager);




                _contextMenuManager.FinalInitializeMenu(formGrp);
                // Disabled on every right-click on this form, after the menu has been built.
                ConnectionHolder.Application.Menus.Item("5896").Enabled = false;

            }
        }

        /// <summary>
        /// Called after rightclick in SBO occured. Allows to add functionality to the rightclick menu.
        /// </summary>
        /// <param name="eventInfo">provides full information about type of call.</param>
        /// <param name="BubbleEvent">Can this event be bubbled in SBO events queue</param>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "143")
            {
                var frmInvoice = eventInfo.CurrentForm;

                // Completes the manager's handling begun in OnRightClickBefore for the same form
                // type.
                _contextMenuManager.AfterRightClickEx(frmInvoice);
            }
        }
    }
}
