/*
 * Opens a costed bill of materials form when the context-menu entry "RMBCostBom" is clicked. It
 * uses the BOM code, cost category, routing code and batch size held in static fields of
 * CostsComparisonContextMenuInitializer, so those must be set before the click. The fields are
 * reset in a finally block even if opening the form throws, so a later click starts from empty
 * codes and batch size 1.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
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
                    var costedBomGuiManager = new CostedBillOfMaterialsGuiManager("",
                    CostsComparisonContextMenuInitializer.CurrentBomCode,
                    CostsComparisonContextMenuInitializer.CurrentCostCategory);

                    costedBomGuiManager.InitializeForm();
                    // The form is fetched by the id that InitializeForm produced, so
                    // InitializeForm must run first.
                    var costedBomGuiForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(costedBomGuiManager.InitializedFormId);
                    costedBomGuiManager.UpdateForm(costedBomGuiForm, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally
                {
                    // Clearing here keeps stale values from one click leaking into the next.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }
        }
    }
}
