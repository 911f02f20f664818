/*
 * Opens the costed bill of materials form when the "RMBCostBom" context menu entry is clicked,
 * before the click is processed further. The BOM code, cost category, routing code and batch size
 * come from static fields on CostsComparisonContextMenuInitializer. A manager is built from them,
 * its form is created and looked up by id in the application's open forms, and then filled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    internal class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "RMBCostBom")
            {
                try
                {
                    var costedRoutingManager = new CostedBillOfMaterialsGuiManager("",
                        CostsComparisonContextMenuInitializer.CurrentBomCode,
                        CostsComparisonContextMenuInitializer.CurrentCostCategory
                        );

                    // Must run before the lookup below, which reads InitializedFormId.
                    costedRoutingManager.InitializeForm();
                    var form = ConnectionHolder.Application.Forms.Item(costedRoutingManager.InitializedFormId);
                    costedRoutingManager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally
                {
                    // The finally block resets the shared fields even if opening the form throws,
                    // so a later click cannot reuse stale values. Batch size goes back to 1, not
                    // 0.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }

            }
        }
    }
}
