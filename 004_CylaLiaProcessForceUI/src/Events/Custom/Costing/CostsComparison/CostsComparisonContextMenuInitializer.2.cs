/*
 * Keeps the "RMBCostBom" context-menu entry on the costs comparison form in step with the row the
 * user right-clicks. Before each right click the document is loaded from the form and the entry is
 * disabled unless the item, revision and cost category are filled and the clicked batch-size row
 * holds a positive batch size. When the entry is enabled, the BOM code, cost category, routing
 * code and batch size of that row are kept in public static fields that stay readable after the
 * handler returns.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Items.Reports;
using CylaLia.ProcessForce.API.Tables;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CostsComp")]
    [Log]
    internal partial class CostsComparisonContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// These are static, so they are shared by all instances. Each right click first resets
        /// them to empty strings and 1, so they hold these defaults whenever the entry ends up
        /// disabled.
        /// </summary>
        public static string CurrentBomCode = "";
        public static string CurrentCostCategory = "";
        public static string CurrentRoutingCode = "";
        public static double CurrentBatchSize = 1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            CurrentBomCode = "";
            CurrentCostCategory = "";
            CurrentRoutingCode = "";
            CurrentBatchSize = 1;

            Form form = eventInfo.CurrentForm;
            try
            {
                // An empty document is created and then filled from the open form.
                ICostsComparison costsComparison = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Cost_Comparison) as ICostsComparison;
                costsComparison.LoadFromForm(form);
                // If any one of the three header fields is empty, the entry is disabled.
                if (String.IsNullOrEmpty(costsComparison.U_ItemCode) || string.IsNullOrEmpty(costsComparison.U_RevisionCode) ||
                       string.IsNullOrEmpty(costsComparison.U_CostCategoryCode))
                {
                    SetCostedBomMenu(form, false);
                }
                else
                {
                    int row = eventInfo.Row;
                    // The row is 1-based. Row 0 and any row past Count disable the entry, so
                    // with Count 5 rows 1 to 5 can enable it.
                    if (row <= 0 || row > costsComparison.ExampleBatchSizes.Count)
                    {
                        SetCostedBomMenu(form, false);
                    }
                    else
                    {
                        costsComparison.ExampleBatchSizes.SetCurrentLine(row - 1);
                        // A batch size of zero or less disables the entry and leaves the defaults
                        // in place.
                        if (costsComparison.ExampleBatchSizes.U_BatchSize <= 0)
                        {
                            SetCostedBomMenu(form, false);
                        }
                        else
                        {
                            // The values are captured only on this path, the one that enables the
                            // entry.
                            CurrentBomCode = costsComparison.DS_BillOfMaterialsCode;
                            CurrentCostCategory = costsComparison.U_CostCategoryCode;
                            CurrentRoutingCode = costsComparison.U_RoutingCode;
                            CurrentBatchSize = costsComparison.ExampleBatchSizes.U_BatchSize;
                            SetCostedBomMenu(form, true);
                        }
                    }
                }
            }
            finally
            {
                // The form reference is released in finally, so it is released even when loading
                // or the menu update throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// The menu item and the menu are both COM objects and are released in finally, item first,
        /// whether or not setting Enabled succeeds.
        /// </summary>
        private void SetCostedBomMenu(Form form, bool enable)
        {
            SAPbouiCOM.Menus openedFormMenu = form.Menu;
            SAPbouiCOM.MenuItem rightClickRMM = openedFormMenu.Item("RMBCostBom");
            try
            {
                rightClickRMM.Enabled = enable;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rightClickRMM);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(openedFormMenu);
            }
        }

        /// <summary>
        /// Sets the same defaults as the field initializers and the per-click reset.
        /// </summary>
        static CostsComparisonContextMenuInitializer()
        {
            CurrentBomCode = "";
            CurrentCostCategory = "";
            CurrentRoutingCode = "";
            CurrentBatchSize = 1;
        }
    }
}
