/*
 * Opens the costed bill of materials form from the costs comparison context menu. It uses the BOM
 * code, cost category, routing code and batch size that CostsComparisonContextMenuInitializer
 * stored in static fields during the right click. The handler builds the GUI manager, initializes
 * its form, looks that form up by its id and fills it. It then resets the shared fields.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;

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
                    var guiManager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);
                    guiManager.InitializeForm();
                    var form = ConnectionHolder.Application.Forms.Item(guiManager.InitializedFormId);
                    guiManager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true,
                        CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally
                {
                    // The reset is in finally, so even a failing open leaves the fields at their
                    // defaults and no values from this click carry over to a later one.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }
        }
    }
}
