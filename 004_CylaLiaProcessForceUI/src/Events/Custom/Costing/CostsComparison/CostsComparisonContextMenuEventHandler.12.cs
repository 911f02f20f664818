/*
 * Opens a costed bill of materials window from the costs comparison context menu, using the BOM
 * code, cost category, routing code and batch size held in static fields of
 * CostsComparisonContextMenuInitializer. Those fields must be set before the menu click arrives,
 * and they are reset after each handled click, whether opening succeeds or throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.POCO.Production;
using CylaLia.ProcessForce.Queries.QueryManagement;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Events.LogHandlerExtreme;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    using CylaLia.Core.UI.Attributes;
    [EnableEvent("DORBEFEN_CostsComp")]
    internal class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {

        [Extreme]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Other menu IDs are ignored and leave the stored context values untouched.
            if (menuEvent.MenuUID == CostsComparisonContextMenuInitializer.OpenCostedBomWindowMenuID)
            {
                try
                {
                    // The first constructor argument is an empty string; BOM code and cost
                    // category come from the stored context.
                    CostedBillOfMaterialsGuiManager gui = new CostedBillOfMaterialsGuiManager("",
                        CostsComparisonContextMenuInitializer.CurrentBomCode,
                        CostsComparisonContextMenuInitializer.CurrentCostCategory
                        );

                    gui.InitializeForm();
                    // InitializeForm must run first so InitializedFormId names the created form,
                    // which is then fetched so routing code and batch size can be applied.
                    var updatedForm = ConnectionHolder.Application.Forms.Item(gui.InitializedFormId);

                    gui.UpdateForm(updatedForm,
                        CostsComparisonContextMenuInitializer.CurrentRoutingCode,
                        true,
                        CostsComparisonContextMenuInitializer.CurrentBatchSize);


                }
                finally
                {
                    // Resetting in finally keeps a failed open from leaving stale values for a
                    // later click; batch size goes back to 1, not 0.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                    
                    
                }
            }
        }
    }
}
