/*
 * Opens the costed bill of materials form from the "RMBCostBom" context menu entry. It reads the
 * BOM code, cost category, routing code and batch size from static fields on
 * CostsComparisonContextMenuInitializer, which must be set before the click and are reset after
 * it.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            if (menuEvent.MenuUID == "RMBCostBom")
            {
                try
                {
                    CostedBillOfMaterialsGuiManager CostedBillOfMaterialsGuiManager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);
                    CostedBillOfMaterialsGuiManager.InitializeForm();
                    // The form is fetched by the id that InitializeForm left in InitializedFormId,
                    // then filled with the routing code and batch size.
                    var form = ConnectionHolder.Application.Forms.Item(CostedBillOfMaterialsGuiManager.InitializedFormId);
                    CostedBillOfMaterialsGuiManager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally
                {
                    // Runs even if opening the form throws, so a later click cannot reuse stale
                    // codes; the batch size resets to 1, not 0.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }
        }
    }
}
