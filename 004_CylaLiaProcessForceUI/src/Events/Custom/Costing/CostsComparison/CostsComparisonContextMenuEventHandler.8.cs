/*
 * Opens a costed bill of materials form when the "RMBCostBom" context menu entry is clicked. It
 * reads the BOM code, cost category, routing code and batch size from static fields of
 * CostsComparisonContextMenuInitializer, so they must be set before the click, and resets them
 * afterwards.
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
            // Other menu entries are ignored, and the static fields are left as they are for them.
            if (menuEvent.MenuUID == "RMBCostBom")
            {
                try
                {
                    CostedBillOfMaterialsGuiManager guiManager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);

                    // The form is created first so that InitializedFormId names it; UpdateForm
                    // then needs the live form object, which is fetched from the application's
                    // form collection by that id.
                    guiManager.InitializeForm();
                    var form = ConnectionHolder.Application.Forms.Item(guiManager.InitializedFormId);
                    guiManager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally
                {
                    // This runs even when creating or updating the form throws, so a later click
                    // cannot reuse old codes; the batch size goes back to 1, not 0.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }
        }
    }
}
