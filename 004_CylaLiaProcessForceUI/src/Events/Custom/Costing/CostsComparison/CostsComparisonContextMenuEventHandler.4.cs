/*
 * Opens a costed bill-of-materials form when the RMBCostBom context-menu entry is clicked. It
 * takes the BOM code, cost category, routing code and batch size from static members of
 * CostsComparisonContextMenuInitializer and clears them afterwards.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Datatypes;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// BubbleEvent is passed by value, so this handler cannot cancel the click. Menu UIDs other
        /// than RMBCostBom leave everything untouched.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "RMBCostBom")
                {
                    try
                    {
                        CostedBillOfMaterialsGuiManager vCostedBillOfMaterialsGuiManager = new CostedBillOfMaterialsGuiManager("", CostsComparisonContextMenuInitializer.CurrentBomCode, CostsComparisonContextMenuInitializer.CurrentCostCategory);

                        vCostedBillOfMaterialsGuiManager.InitializeForm();
                        // InitializeForm has to run first, because the form is looked up through
                        // the id it leaves in InitializedFormId.
                        var form = ConnectionHolder.Application.Forms.Item(vCostedBillOfMaterialsGuiManager.InitializedFormId);
                        vCostedBillOfMaterialsGuiManager.UpdateForm(form, CostsComparisonContextMenuInitializer.CurrentRoutingCode, true, CostsComparisonContextMenuInitializer.CurrentBatchSize);

                    }
                    finally
                    {
                        // Runs even when opening the form throws, so the next click never sees
                        // these values. Batch size resets to 1, not 0.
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
