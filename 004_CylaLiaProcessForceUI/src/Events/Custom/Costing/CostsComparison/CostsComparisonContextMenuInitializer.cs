/*
 * Decides, on each right-click of the costs comparison form, whether the "RMBCostBom" context menu
 * entry is enabled, and stores the values that CostsComparisonContextMenuEventHandler reads when
 * that entry is clicked. The static fields are cleared first. They are filled only when the form's
 * document has item, revision and cost category codes and the clicked row holds a positive example
 * batch size. In any other case the entry is disabled and the defaults stay. COM objects taken
 * from the form are released in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Written here, then read and reset by the click handler; empty strings and batch size 1
        /// mean no valid row was captured.
        /// </summary>
        internal static string CurrentBomCode = "";
        internal static string CurrentCostCategory = "";
        internal static string CurrentRoutingCode = "";
        internal static double CurrentBatchSize = 1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            CurrentBomCode = "";
            CurrentCostCategory = "";
            CurrentRoutingCode = "";
            CurrentBatchSize = 1;
            var form = eventInfo.CurrentForm;
            try
            {
                // A costs comparison document is created and filled from the open form, so its
                // header fields and batch size lines can be checked.
                var costsComparison = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.CostsComparison) as ICostsComparison;
                (costsComparison as API.Core.UIUDOBean).LoadFromForm(form);
                if (string.IsNullOrEmpty(costsComparison.U_ItemCode)
                    || string.IsNullOrEmpty(costsComparison.U_RevisionCode)
                    || string.IsNullOrEmpty(costsComparison.U_CostCategoryCode))
                {
                    SetCostedBomMenu(form, false);
                    return;
                }
                var rowPosition = eventInfo.Row;
                // Only rows 1 to Count are accepted. Row 0 and any row beyond Count
                // disable the entry.
                if (rowPosition <= 0 || rowPosition > costsComparison.ExampleBatchSizes.Count)
                {
                    SetCostedBomMenu(form, false);
                    return;
                }

                costsComparison.ExampleBatchSizes.SetCurrentLine(rowPosition - 1);

                if (costsComparison.ExampleBatchSizes.U_BatchSize <= 0)
                {
                    SetCostedBomMenu(form, false);
                    return;
                }
                CurrentBomCode = costsComparison.DS_BillOfMaterialsCode;
                CurrentCostCategory = costsComparison.U_CostCategoryCode;
                CurrentRoutingCode = costsComparison.U_RoutingCode;
                CurrentBatchSize = costsComparison.ExampleBatchSizes.U_BatchSize;
                SetCostedBomMenu(form, true);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
        /// <summary>
        /// Enables or disables the entry in the form's menu collection, and releases both COM
        /// references even if setting Enabled fails.
        /// </summary>
        private void SetCostedBomMenu(SAPbouiCOM.Form form, bool enable)
        {
            var menus = form.Menu;
            var RMBCostBom = menus.Item("RMBCostBom");
            try
            {
                RMBCostBom.Enabled = enable;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(RMBCostBom);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menus);
            }
        }
    }
}
