/*
 * Opens a costed bill of materials form when the context menu entry "RMBCostBom" is clicked. It
 * reads the BOM code, cost category, routing code and batch size from static members of
 * CostsComparisonContextMenuInitializer. The form is initialized, looked up by its id, then
 * updated, and the shared values are cleared afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "RMBCostBom")
                {
                    try
                    {
                        var manager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);
                        manager.InitializeForm();
                        // InitializeForm must run first, because InitializedFormId is what locates
                        // the new form among the application's open forms.
                        var form = ConnectionHolder.Application.Forms.Item(manager.InitializedFormId);
                        manager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                    }

                    finally
                    {
                        // Clearing in finally means a later click cannot reuse stale values, even
                        // if building the form threw; batch size returns to 1, not 0.
                        CostsComparisonContextMenuInitializer.CurrentBomCode = "";
                        CostsComparisonContextMenuInitializer.CurrentCostCategory = "";
                        CostsComparisonContextMenuInitializer.CurrentRoutingCode = "";
                        CostsComparisonContextMenuInitializer.CurrentBatchSize = 1;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
