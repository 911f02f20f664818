/*
 * Opens the costed bill of materials window when the "RMBCostBom" context menu entry is clicked.
 * It uses the BOM code, cost category, routing code and batch size that
 * CostsComparisonContextMenuInitializer stored in static properties during the preceding
 * right-click. The two classes therefore share state, and that right-click must run before this
 * click. After each attempt, the shared values are set back to their defaults.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only this menu entry is handled; any other menu click passes through untouched.
                if (menuEvent.MenuUID == "RMBCostBom")
                {
                    CostedBillOfMaterialsGuiManager guiManager = null;
                    SAPbouiCOM.Form form = null;
                    try
                    {
                        guiManager = new CostedBillOfMaterialsGuiManager(
                            "",
                            CostsComparisonContextMenuInitializer.CurrentBomCode,
                            CostsComparisonContextMenuInitializer.CurrentCostCategory);
                        guiManager.InitializeForm();
                        // InitializeForm must run first because it supplies InitializedFormId,
                        // which this lookup needs before UpdateForm can fill the form.
                        form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(guiManager.InitializedFormId);
                        guiManager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);
                    }
                    finally
                    {
                        // Runs even if building or updating the form throws, so values from this
                        // row cannot be reused by a later click. The defaults match the
                        // initializer's static constructor.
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
