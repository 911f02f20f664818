/*
 * Rebuilds the costed bill of materials lines of the item costing passed in the parameters. It
 * looks up the selected bill for the costing's item and revision and extracts its costed tree in
 * the costing's cost category. It then clears the costing's existing lines and writes one line for
 * each tree line. Only the costing object in memory is changed; nothing here saves it.
 */
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;

namespace CylaLia.ProcessForce.API.Costing.New.Export
{
    /// <summary>
    /// Writes the costed tree of the item costing's bill (its item and revision, static costs on the roll-up
    /// default routings) into the costing's costed bill of materials lines (@DORBEFEN_ITC7), replacing those there,
    /// one line a row as CostedTreeLine lays them out.
    /// </summary>
    public class CostedBomLinesExporter : IRollUpExporter
    {
        public void Export(string token, RollUpParameters parameters)
        {
            IItemCosting costing = parameters.ItemCostingUdo;
            string code = CostedBillOfMaterialsDataManager.GetSelectedBillOfMaterialsCode(token, costing.U_ItemCode, costing.U_RevCode);
            var manager = new CostedBillOfMaterialsDataManager(token, code, costing.U_CostCategoryCode);
            manager.Initialize(false, string.Empty);
            IItemCostingCostedBomLines lines = costing.CostedBomLines;
            // Rows are deleted from the last position down so each index stays valid as the
            // collection shrinks; with three rows, positions 2, 1 and 0 go in that order.
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                lines.DelRowAtPos(i);
            }
            // When nothing was extracted, the costing is left with no lines, because the old ones
            // are already deleted.
            if (!manager.IsExtracted)
            {
                return;
            }
            foreach (CostedTreeLine line in CostedTreeLine.GetLines(manager.Data, string.Empty))
            {
                // Right after the deletions Count is 0, so the first tree line is written at
                // position 0. Each later tree line first appends a row with Add, and the
                // assignments below then fill that row.
                if (lines.Count > 0)
                {
                    lines.Add();
                }
                else
                {
                    lines.SetCurrentLine(0);
                }
                // Level, Guid and ParentGuid keep the tree shape in flat rows: a row's ParentGuid
                // is the Guid of its parent row in the tree.
                lines.U_LineLevel = line.Level;
                lines.U_LineType = line.Type;
                lines.U_Guid = line.Guid;
                lines.U_ParentGuid = line.ParentGuid;
                lines.U_BomCode = line.BomCode;
                lines.U_ItemCode = line.ItemCode;
                lines.U_RevCode = line.RevisionCode;
                lines.U_WhsCode = line.WarehouseCode;
                lines.U_RtgCode = line.RoutingCode;
                lines.U_OprCode = line.OperationCode;
                lines.U_RscCode = line.ResourceCode;
                lines.U_RscTimeInSec = line.ResourceTimeInSeconds;
                lines.U_QuantityEx = line.Quantity;
                // The cost columns come in four groups of five (material, resources, fixed
                // overhead, variable overhead, total), named ATL, LL, CA and TC, and are copied
                // exactly as the line's costing holds them.
                lines.U_ATLMaterialEx = line.Costing.AtlMaterial;
                lines.U_ATLResourcesEx = line.Costing.AtlResources;
                lines.U_ATLFixOHEx = line.Costing.AtlFixedOverHead;
                lines.U_ATLVarOHEx = line.Costing.AtlVariableOverHead;
                lines.U_ATLTotalEx = line.Costing.AtlTotal;
                lines.U_LLMaterialEx = line.Costing.LlMaterial;
                lines.U_LLResourcesEx = line.Costing.LlResources;
                lines.U_LLFixOHEx = line.Costing.LlFixedOverHead;
                lines.U_LLVarOHEx = line.Costing.LlVariableOverHead;
                lines.U_LLTotalEx = line.Costing.LlTotal;
                lines.U_CAMaterialEx = line.Costing.CaMaterial;
                lines.U_CAResourcesEx = line.Costing.CaResources;
                lines.U_CAFixOHEx = line.Costing.CaFixedOverHead;
                lines.U_CAVarOHEx = line.Costing.CaVariableOverHead;
                lines.U_CATotalEx = line.Costing.CaTotal;
                lines.U_TCMaterialEx = line.Costing.TcMaterial;
                lines.U_TCResourcesEx = line.Costing.TcResources;
                lines.U_TCFixOHEx = line.Costing.TcFixedOverHead;
                lines.U_TCVarOHEx = line.Costing.TcVariableOverHead;
                lines.U_TCTotalEx = line.Costing.TcTotal;
            }
        }
    }
}
