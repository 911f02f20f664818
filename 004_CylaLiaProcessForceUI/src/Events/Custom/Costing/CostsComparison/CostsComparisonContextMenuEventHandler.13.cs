/*
 * Opens a costed bill of materials form when menu "RMBCostBom" is clicked in the costs comparison
 * context menu. It reads the BOM code, cost category, routing code and batch size from static
 * fields of CostsComparisonContextMenuInitializer, which act as shared state between the two
 * classes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Protection.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.ProcessForce.Tools.RoutingCosts.Gui;
using SAPbouiCOM;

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
                    CostedBillOfMaterialsGuiManager manager;
                    // The empty string is passed as the first argument, and the BOM code and cost
                    // category come from the shared fields.
                    manager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);
                    manager.InitializeForm();
                    // The new form is looked up by the id the manager reports after
                    // InitializeForm, so this lookup must follow that call.
                    Form frm = ConnectionHolder.Application.Forms.Item(manager.InitializedFormId);
                    manager.UpdateForm(frm, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally
                {
                    // The shared selection is cleared even if opening the form throws, so a later
                    // click cannot reuse values from an earlier one; the batch size goes back to
                    // 1, not 0.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }
        }
    }
}
