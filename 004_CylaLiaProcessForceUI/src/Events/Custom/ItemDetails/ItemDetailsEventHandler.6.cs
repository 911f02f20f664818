/*
 * Handles item events on an item-details form that holds a revision matrix "idtRevMtx".
 * UpdateInventoryTextBoxesAndMatrix copies the manage-inventory checkbox state into the revision
 * row whose code matches the edition combo. It then switches stock limits between the header
 * textboxes and the warehouse grid columns. OnClickAfter reacts to clicks in three flag columns of
 * the revision matrix: it loads the form into an ItemDetails document, re-assigns the flag on the
 * clicked line, and writes the document back while the form is frozen. Two private helpers read a
 * matrix cell's editability and check an item code against bill-of-materials definitions.
 */
using CylaLia.Core;
using CylaLia.Core.DI.VersionCheck;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal class ItemDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the checkbox and combo values at call time and pushes them to both the data source
        /// and the controls, so the form must already contain every item UID looked up below.
        /// </summary>
        public void UpdateInventoryTextBoxesAndMatrix(SAPbouiCOM.Form frm)
        {
            // The document is filled only from the header and the "idtRevMtx" section, which is
            // enough to enumerate doc.Revisions.
            IItemDetails doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails);

            (doc as UIUDOBean).LoadFromForm(frm, "header", "idtRevMtx");

            SAPbouiCOM.Items items = frm.Items;
            SAPbouiCOM.Item itemTypeTextBox = items.Item("idtItCTbx");
            SAPbouiCOM.Item manageInventoryCbx = items.Item("MibwCbx");
            SAPbouiCOM.CheckBox invenetoryTextBoxCheckBox = manageInventoryCbx.Specific;
            var maxInventoryTextBox = items.Item("invMaxTxt");
            var minInventoryTextBox = items.Item("invMinTxt");

            var reqPurchaseTextBox = items.Item("invreqPur");
            var inventoryItem = items.Item("invWhsMtx");
            SAPbouiCOM.Grid inventoryGrid = inventoryItem.Specific;
            var minStockInventoryColumn = inventoryGrid.Columns.Item("U_MinStock");
            var reqStockInventoryColumn = inventoryGrid.Columns.Item("U_ReqStock");
            var maxStockInventoryColumn = inventoryGrid.Columns.Item("U_MaxStock");

            SAPbouiCOM.DataSource dataSources = frm.DataSources;
            SAPbouiCOM.DBDataSources dbDataSources = dataSources.DBDataSources;
            SAPbouiCOM.DBDataSource dbsRevison = dbDataSources.Item("@DORBEFEN_IDT1");

            var revisionMatrixUI = items.Item("idtRevMtx");
            SAPbouiCOM.Matrix revisionMatrix = revisionMatrixUI.Specific;

            SAPbouiCOM.Item editionComboBoxUI = items.Item("inrevcbx");
            SAPbouiCOM.ComboBox editionComboBox = editionComboBoxUI.Specific;

            try
            {

                // Incremented for every revision, matching or not, so it stays the zero-based data
                // source row; e.g. if the edition matches the third revision, row 2 is written.
                int lineNumber = 0;
                foreach (IItemDetailsRevisions revison in doc.Revisions)
                {
                    // The data source row number is taken from the revision's position in
                    // doc.Revisions, so this relies on the revisions being loaded in the same
                    // order as the "@DORBEFEN_IDT1" rows.
                    if (revison.U_Code == editionComboBox.Value)
                    {
                        dbsRevison.SetValue("U_ManagInvByWhs", lineNumber, invenetoryTextBoxCheckBox.Checked ? "Y" : "N");
                    }
                    lineNumber++;
                }
                // Without reloading from the data source, the matrix would keep showing the old
                // U_ManagInvByWhs value.
                revisionMatrix.LoadFromDataSourceEx();

                // Checked means stock is managed per warehouse: header limits are locked and the
                // grid's min, required and max columns are shown and made editable.
                if (invenetoryTextBoxCheckBox.Checked)
                {
                    // Focus is moved away first because the SAP Business One UI refuses to disable
                    // the item that currently has focus.
                    itemTypeTextBox.Click();
                    maxInventoryTextBox.Enabled = false;
                    minInventoryTextBox.Enabled = false;
                    reqPurchaseTextBox.Enabled = false;
                    // Enabled sets only the current state; the auto-managed attribute stops later
                    // form mode changes from making these textboxes editable again.
                    maxInventoryTextBox.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    minInventoryTextBox.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    reqPurchaseTextBox.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    reqStockInventoryColumn.Visible = true;
                    minStockInventoryColumn.Visible = true;
                    maxStockInventoryColumn.Visible = true;
                    reqStockInventoryColumn.Editable = true;
                    minStockInventoryColumn.Editable = true;
                    maxStockInventoryColumn.Editable = true;
                }
                else
                {
                    // The grid columns are hidden here, but their Editable flag is left as it was.
                    itemTypeTextBox.Click();
                    maxInventoryTextBox.Enabled = true;
                    minInventoryTextBox.Enabled = true;
                    reqPurchaseTextBox.Enabled = true;
                    maxInventoryTextBox.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                    minInventoryTextBox.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                    reqPurchaseTextBox.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                    reqStockInventoryColumn.Visible = false;
                    minStockInventoryColumn.Visible = false;
                    maxStockInventoryColumn.Visible = false;
                }
            }
            finally
            {
                // Runs even if a step above throws, releasing the COM wrappers collected in this
                // method.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { dbsRevison, dbDataSources, dataSources, editionComboBox, editionComboBoxUI, minStockInventoryColumn, maxStockInventoryColumn, reqStockInventoryColumn, inventoryGrid, inventoryItem, maxInventoryTextBox, minInventoryTextBox, reqPurchaseTextBox, invenetoryTextBoxCheckBox, manageInventoryCbx, itemTypeTextBox, items });
            }
        }

        /// <summary>
        /// The three column checks are independent ifs, and each builds its own document from the
        /// form.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Row 0 is the column header, so header clicks are ignored; matrix rows are 1-based.
            if (itemEvent.Row > 0 && itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "revDefCol")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                // No change is made in view mode.
                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    try
                    {
                        // Freezing stops redraws while the whole form is rewritten; the finally
                        // block always unfreezes it.
                        frm.Freeze(true);
                        IItemDetails doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails);

                        (doc as API.Core.UIUDOBean).LoadFromForm(frm);
                        doc.Revisions.SetCurrentLine(itemEvent.Row - 1);
                        // If the clicked line already reads Yes, it is set to No and then back to
                        // Yes. The value ends unchanged, but the setter runs again for Yes.
                        if (doc.Revisions.U_Default == CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes)
                        {
                            doc.Revisions.U_Default = CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                            doc.Revisions.U_Default = CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;
                        }
                        (doc as API.Core.UIUDOBean).LoadToForm(frm);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }

            if (itemEvent.Row > 0 && itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "iscDefCol")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    try
                    {
                        frm.Freeze(true);
                        IItemDetails doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails);

                        (doc as API.Core.UIUDOBean).LoadFromForm(frm);

                        // The costing default is handled only when the item's OITM.EvalSystem
                        // value is "S"; for other items the form is neither changed nor reloaded.
                        if (API.Tools.SqlQueryManager.GetValue("", "OITM", "EvalSystem", "ItemCode", doc.U_ItemCode) == "S")
                        {
                            doc.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            if (doc.Revisions.U_IsCostingDefault == CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes)
                            {
                                doc.Revisions.U_IsCostingDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                                doc.Revisions.U_IsCostingDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;
                            }
                            (doc as API.Core.UIUDOBean).LoadToForm(frm);
                        }
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            // Unlike the two blocks above, this one freezes before the mode check and also
            // releases the form wrapper in finally.
            if (itemEvent.Row > 0 && itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "revMrpCol")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        IItemDetails doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails);

                        (doc as API.Core.UIUDOBean).LoadFromForm(frm);
                        doc.Revisions.SetCurrentLine(itemEvent.Row - 1);
                        if (doc.Revisions.U_IsMrpDefault == CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes)
                        {
                            doc.Revisions.U_IsMrpDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                            doc.Revisions.U_IsMrpDefault = CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;
                        }
                        (doc as API.Core.UIUDOBean).LoadToForm(frm);
                    }
                }
                finally
                {
                    frm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
                }

            }
        }

        /// <summary>
        /// Returns whether column index 9 of the revision matrix is editable at rowNo, then
        /// releases every COM wrapper it obtained.
        /// </summary>
        private bool IsCellEnabled(SAPbouiCOM.Form form, int rowNo)
        {

            var items = form.Items;

            //get matrix item
            var matrixItem = items.Item("idtRevMtx");
            var matrix = matrixItem.Specific as SAPbouiCOM.Matrix;

            //check if cell is enabled
            SAPbouiCOM.CommonSetting commonSetting = matrix.CommonSetting;

            try
            {
                // The value is computed before the finally block releases commonSetting and the
                // other wrappers.
                return commonSetting.GetCellEditable(rowNo, 9);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(commonSetting);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Passes an empty string as the first argument, followed by the item code, and returns the
        /// result of the ItemUtils check unchanged.
        /// </summary>
        private bool IsItemBillOfMaterials(string itemCode)
        {
            return API.Tools.ItemUtils.Technology.CheckItemAgainstBillOfMaterialsDefinitions("", itemCode);
        }
    }
}
