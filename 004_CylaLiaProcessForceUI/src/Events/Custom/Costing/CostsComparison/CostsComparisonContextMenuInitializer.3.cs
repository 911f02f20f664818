/*
 * Runs before the context menu opens on the costs comparison form and decides whether the
 * "RMBCostBom" entry is enabled. It loads the form's data into a costs comparison document and
 * checks the item, revision, cost category, clicked row and that row's batch size. Only if every
 * check passes does it store the BOM code, cost category, routing code and batch size in static
 * properties. CostsComparisonContextMenuEventHandler reads those properties when the entry is
 * clicked.
 */
using System;

using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    partial class CostsComparisonContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Sets the defaults before first use: empty codes and a batch size of 1.
        /// </summary>
        static CostsComparisonContextMenuInitializer()
        {
            CurrentBomCode = "";
            CurrentCostCategory = "";
            CurrentRoutingCode = "";
            CurrentBatchSize = 1;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Cleared on every right-click, so a rejected row never leaves an earlier row's
                // values behind.
                CurrentBomCode = "";
                CurrentCostCategory = "";
                CurrentRoutingCode = "";
                CurrentBatchSize = 1;
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                try
                {
                    // The document is filled from the form currently on screen, not read from the
                    // database.
                    var bean = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                    ((UIUDOBean)bean).LoadFromForm(form);

                    if (string.IsNullOrEmpty(bean.U_ItemCode) || string.IsNullOrEmpty(bean.U_RevisionCode) || string.IsNullOrEmpty(bean.U_CostCategoryCode)) { SetCostedBomMenu(form, false); return; }

                    var selectedRow = eventInfo.Row;
                    // Row is 1-based. With 3 batch size lines, rows 1 to 3 are accepted, while 0
                    // or 4 disables the entry; the next line maps row 2 to index 1.
                    if ((selectedRow <= 0) || (selectedRow > bean.ExampleBatchSizes.Count)) { SetCostedBomMenu(form, false); return; }
                    bean.ExampleBatchSizes.SetCurrentLine(selectedRow-1);
                    // A zero or negative batch size disables the entry.
                    if (bean.ExampleBatchSizes.U_BatchSize <= 0) { SetCostedBomMenu(form, false); return; }

                    CurrentBomCode = bean.DS_BillOfMaterialsCode;
                    CurrentCostCategory = bean.U_CostCategoryCode;
                    CurrentRoutingCode = bean.U_RoutingCode;
                    CurrentBatchSize = bean.ExampleBatchSizes.U_BatchSize;
                    SetCostedBomMenu(form, true);
                }
                finally
                {
                    // Reached on early returns and exceptions alike, so the form is always passed
                    // to ReleaseComObject.
                    Memory.ReleaseComObject(form);
                }


            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Enables or disables the "RMBCostBom" entry on the form's menu; the item and menu objects
        /// are handed to ReleaseComObject even if setting Enabled throws.
        /// </summary>
        private void SetCostedBomMenu(SAPbouiCOM.Form form, bool enable)
        {
            var menu = form.Menu;
            var item = menu.Item("RMBCostBom");
            try
            {
                item.Enabled = enable;
            }
            finally
            {
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(menu);
            }
        }

    }
}
