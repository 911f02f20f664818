/*
 * Opens a costed bill of materials form when the "RMBCostBom" context menu entry is clicked. It
 * uses the BOM code, cost category, routing code and batch size that
 * CostsComparisonContextMenuInitializer stored in its static fields on the preceding right-click.
 * Those fields are shared state between the two handlers, so the right-click must run first, and
 * this handler consumes them once.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "RMBCostBom")
            {
                try
                {
                    var manager = new CostedBillOfMaterialsGuiManager(
                        "",
                        bomCode: CostsComparisonContextMenuInitializer.CurrentBomCode,
                        costCategoryCode: CostsComparisonContextMenuInitializer.CurrentCostCategory
                        );
                    manager.InitializeForm();
                    // The form built by InitializeForm is looked up by the id the manager
                    // recorded, so UpdateForm can only follow InitializeForm.
                    var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(manager.InitializedFormId);
                    manager.UpdateForm(
                        form,
                        routingCode: CostsComparisonContextMenuInitializer.CurrentRoutingCode,
                        isTemplate: true,
                        batchSize: CostsComparisonContextMenuInitializer.CurrentBatchSize
                        );
                }
                finally
                {
                    // The reset runs even when building or updating the form throws, so a later
                    // click never reuses values from an earlier right-click; the defaults match
                    // those the initializer sets.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }
        }
    }

}
