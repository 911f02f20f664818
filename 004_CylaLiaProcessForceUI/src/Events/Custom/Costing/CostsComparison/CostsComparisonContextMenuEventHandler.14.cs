/*
 * Opens a costed bill of materials form when the "RMBCostBom" context menu item is clicked. The
 * BOM code, cost category, routing code and batch size are read from static fields on
 * CostsComparisonContextMenuInitializer, so those fields act as shared state between that class
 * and this handler. After each click the handler resets all four fields.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.ProcessForce.UI.Screens.Controls;
using CylaLia.ProcessForce.UI.Screens.Infrastructure;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "RMBCostBom")
            {
                try
                {
                    CostedBillOfMaterialsGuiManager manager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);
                    manager.InitializeForm();
                    // InitializeForm must run before this lookup, because the form is found by the
                    // InitializedFormId it leaves on the manager.
                    var form = ConnectionHolder.Application.Forms.Item(manager.InitializedFormId);
                    manager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode,true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally {
                    // The reset sits in finally so that a failed open still clears the selection
                    // and a later click cannot reuse stale values; batch size goes back to 1
                    // rather than 0.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }
        }
    }
}
