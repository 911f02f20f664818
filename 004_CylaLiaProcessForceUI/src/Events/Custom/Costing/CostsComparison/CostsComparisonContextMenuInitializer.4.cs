/*
 * Decides, on a right click in the costs comparison form, whether the "RMBCostBom" menu entry is
 * enabled, and records the values that CostsComparisonContextMenuEventHandler needs when that
 * entry is clicked. It resets the shared static fields, loads the form into a temporary costs
 * comparison document and checks several things: the item, revision and cost category codes, the
 * clicked row, and that row's batch size. The first failing check disables the entry and returns
 * with the fields at their defaults. Only when every check passes are the fields filled and the
 * entry enabled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Shared with CostsComparisonContextMenuEventHandler, which reads these fields on the menu
        /// click and resets them afterwards.
        /// </summary>
        public static string CurrentBomCode = "";
        public static string CurrentCostCategory = "";
        public static string CurrentRoutingCode = "";
        public static double CurrentBatchSize = 1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Cleared first so a right click that fails a check leaves no values from an earlier
            // right click.
            CurrentBomCode = "";
            CurrentCostCategory = "";
            CurrentRoutingCode = "";
            CurrentBatchSize = 1;

            var form = eventInfo.CurrentForm;
            try
            {
                var temporaryData =
                    UdoFactoryClass
                    .CreateDocument("", API.Core.ObjectTypes.CostsComparison) as ICostsComparison;

                ((temporaryData) as API.Core.UIUDOBean).LoadFromForm(form);

                // Any of the three codes being null or empty disables the entry.
                if (string.IsNullOrEmpty(temporaryData.U_ItemCode) || string.IsNullOrEmpty(temporaryData.U_RevisionCode) || string.IsNullOrEmpty(temporaryData.U_CostCategoryCode))
                {
                    SetCostedBomMenu(form, false);
                    return;
                }

                int currentRow = eventInfo.Row;
                // Event rows are 1-based. The bound includes the last collection entry, so a
                // collection of 3 accepts rows 1 to 3. Row 0 or less falls outside the
                // matrix rows.
                if (currentRow <= 0 || currentRow > temporaryData.ExampleBatchSizes.Count)
                {
                    SetCostedBomMenu(form, false);
                    return;
                }
                // The collection index is 0-based, so matrix row 3 selects entry 2.
                temporaryData.ExampleBatchSizes.SetCurrentLine(currentRow - 1);
                // A batch size of zero or less disables the entry, so CurrentBatchSize is only
                // ever set to a positive value.
                if (temporaryData.ExampleBatchSizes.U_BatchSize <= 0)
                {
                    SetCostedBomMenu(form, false);
                    return;
                }
                CurrentBomCode = temporaryData.DS_BillOfMaterialsCode;
                CurrentCostCategory = temporaryData.U_CostCategoryCode;
                CurrentRoutingCode = temporaryData.U_RoutingCode;
                CurrentBatchSize = temporaryData.ExampleBatchSizes.U_BatchSize;
                SetCostedBomMenu(form, true);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Finds the "RMBCostBom" entry in the form's menu and sets its Enabled state. The entry
        /// and menu objects are released even if setting it throws.
        /// </summary>
        private void SetCostedBomMenu(SAPbouiCOM.Form form, bool enable)
        {
            var menu = form.Menu;
            var costedBomMenu = menu.Item("RMBCostBom");
            try
            {
                costedBomMenu.Enabled = enable;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(costedBomMenu);
                Core.DI.Tools.Memory.ReleaseComObject(menu);
            }
        }
    }
}
