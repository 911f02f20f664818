/*
 * Handles the "RMBCostBom" context menu entry before the client acts on it by opening a costed
 * bill of materials form. The BOM code, cost category, routing code and batch size are read from
 * static values on CostsComparisonContextMenuInitializer, and those values are reset once the form
 * is shown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    using CylaLia.Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [LogEvent]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "RMBCostBom")
            {
                try
                {
                    // The manager gets an empty first argument. InitializeForm must run before
                    // InitializedFormId is read to look the new form up.
                    CostedBillOfMaterialsGuiManager cGuiManager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);
                    cGuiManager.InitializeForm();
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(cGuiManager.InitializedFormId);

                    cGuiManager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                }
                finally
                {
                    // This runs even if opening or filling the form throws, so a later click never
                    // reuses stale codes. Batch size resets to 1.0, not zero.
                    CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                    CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                    CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                    CostsComparisonContextMenuInitializer.CurrentBatchSize = 1.0;
                }
            }
        }
    }
}
