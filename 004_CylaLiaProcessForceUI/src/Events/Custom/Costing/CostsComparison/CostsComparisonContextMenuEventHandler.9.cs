/*
 * Opens a costed bill of materials form when the context-menu entry "RMBCostBom" is clicked. The
 * BOM code, cost category, routing code and batch size come from static fields on
 * CostsComparisonContextMenuInitializer and are cleared afterwards.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.DI;
using CylaLia.ProcessForce.Tools.Menu;
using PostSharp.Patterns.Diagnostics;
using static PostSharp.Patterns.Diagnostics.FormattedMessageBuilder;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log()]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "RMBCostBom")
            {
                try
                {
                    // The form must be initialized before InitializedFormId is read, and
                    // UpdateForm needs that live form object, so these three steps must stay in
                    // this order.
                    CostedBillOfMaterialsGuiManager guiManager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);
                    guiManager.InitializeForm();
                    var form = ConnectionHolder.Application.Forms.Item(guiManager.InitializedFormId);
                    guiManager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally
                {
                    // This runs even if opening the form throws, so values from one click never
                    // carry over to the next. The batch size resets to 1, not 0.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                }
            }
        }
    }
}
