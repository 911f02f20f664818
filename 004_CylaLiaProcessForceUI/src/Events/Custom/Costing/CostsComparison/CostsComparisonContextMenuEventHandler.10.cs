/*
 * Opens a costed bill-of-materials window when the context-menu entry "RMBCostBom" is clicked. It
 * uses the BOM code, cost category, routing code and batch size that
 * CostsComparisonContextMenuInitializer holds in static fields. Those fields are shared state that
 * must be filled before the click arrives. Whatever happens while the window is built, they are
 * cleared afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Clicks on any other menu entry pass through without any effect here.
            if (menuEvent.MenuUID == "RMBCostBom")
            {
                try
                {
                    CostedBillOfMaterialsGuiManager compareBillOfMaterialsGuiManager =
                        new CostedBillOfMaterialsGuiManager(
                            "",
                            CostsComparisonContextMenuInitializer.CurrentBomCode,
                            CostsComparisonContextMenuInitializer.CurrentCostCategory
                        );

                    // InitializeForm must run first, because it supplies the InitializedFormId
                    // that the next line uses to look the form up in the application's open forms.
                    compareBillOfMaterialsGuiManager.InitializeForm();
                    Form form = ConnectionHolder.Application.Forms.Item(compareBillOfMaterialsGuiManager.InitializedFormId);
                    compareBillOfMaterialsGuiManager.UpdateForm(
                        form, 
                        CostsComparisonContextMenuInitializer.CurrentRoutingCode, 
                        true,
                        CostsComparisonContextMenuInitializer.CurrentBatchSize
                    );
                }
                finally
                {
                    // This reset runs even if building or updating the form throws. It leaves
                    // empty codes and a batch size of 1, so a later click cannot reuse values
                    // captured for an earlier one.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }

            return;
        }
    }
}
