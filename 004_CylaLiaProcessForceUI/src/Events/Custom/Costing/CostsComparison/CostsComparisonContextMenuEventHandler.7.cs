/*
 * Reacts to a context-menu click on forms enabled by the attribute. When the clicked menu is
 * "RMBCostBom", it opens a costed bill of materials form for the BOM code, cost category, routing
 * code and batch size held in static fields of CostsComparisonContextMenuInitializer, then resets
 * those fields.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Clicks on any other menu UID pass through with no action.
                if (menuEvent.MenuUID == "RMBCostBom")
                {
                    try
                    {
                        CostedBillOfMaterialsGuiManager LLClass = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);
                        LLClass.InitializeForm();
                        // The form is looked up by the ID that InitializeForm leaves in
                        // InitializedFormId, so InitializeForm must run first.
                        var form = ConnectionHolder.Application.Forms.Item(LLClass.InitializedFormId);
                        LLClass.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode,true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                    }
                    finally
                    {
                        // The finally block clears the shared selection even when opening the form
                        // throws, so a later click cannot reuse stale codes. Batch size goes back
                        // to 1, not 0.
                        CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                        CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                        CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                        CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

    }
}
