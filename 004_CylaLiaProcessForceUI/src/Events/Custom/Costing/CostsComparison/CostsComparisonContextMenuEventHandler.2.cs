/*
 * When the "RMBCostBom" context menu entry is clicked, opens a costed bill of materials form for
 * the BOM code, cost category, routing code and batch size held in static fields of
 * CostsComparisonContextMenuInitializer. Those fields are reset in a finally block so the next
 * click cannot pick up this click's values, even if building the form throws.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "RMBCostBom")
            {
                try
                {
                    // The BOM code and cost category go to the constructor, while routing code and
                    // batch size are applied later through UpdateForm.
                    CostedBillOfMaterialsGuiManager guiManager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);

                    guiManager.InitializeForm();
                    // InitializeForm must run first, because this lookup uses the form ID it
                    // records.
                    Form costedBomForm = ConnectionHolder.Application.Forms.Item(guiManager.InitializedFormId);
                    guiManager.UpdateForm(costedBomForm, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally
                {
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    // Batch size resets to 1, not 0, so a stale read still gets a usable quantity.
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }
            
        }
    }
}
