/*
 * Builds a saved costed bill of materials from the tree a data manager has already extracted.
 * SaveData creates the document through the factory and fills its header from the tree root, the
 * options given here and the root's per-unit costs with their percentage shares. When asked, it
 * also writes one line per row that CostedTreeLine.GetLines lays out for the routing given. It
 * then adds the document and turns a failed add into an exception. The manager must have run
 * Initialize with a result first, since only its Data is read.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials
{
    /// <summary>The object a costed bill of materials is saved as.</summary>
    public enum UdoType
    {
        /// <summary>A saved costed bill of materials (@DORBEFEN_OCBM, lines @DORBEFEN_CBM1).</summary>
        CostedBillOfMaterials,
    }

    /// <summary>
    /// Saves the costed bill of materials a data manager has extracted as a saved costed bill of materials: the
    /// final good's item, revision, warehouse, routing, cost category, batch size, yield, the options used and its
    /// total costs per unit with their shares of the total, and, with its lines, its tree as CostedTreeLine lays
    /// it out (costed on the routing given).
    /// </summary>
    public class CostedBillOfMaterialsDataSaver
    {
        /// <summary>
        /// The cost category, batch size and four options are kept as given and copied into the
        /// header unchanged; item, revision, warehouse, quantity, yield and costs come from the
        /// manager's tree instead.
        /// </summary>
        private readonly string token;
        private readonly CostedBillOfMaterialsDataManager dataManager;
        private readonly string costCategoryCode;
        private readonly double batchSize;
        private readonly YesNoType useRealRawMaterialsCosts, useFinalGoodBatchSize, useOwnCoproductsCosts, useOwnScrapCosts;

        public CostedBillOfMaterialsDataSaver(string token, CostedBillOfMaterialsDataManager dataManager, string costCategoryCode, double batchSize,
            YesNoType useRealRawMaterialsCosts, YesNoType useFinalGoodBatchSize, YesNoType useOwnCoproductsCosts, YesNoType useOwnScrapCosts)
        {
            this.token = token;
            this.dataManager = dataManager;
            this.costCategoryCode = costCategoryCode;
            this.batchSize = batchSize;
            this.useRealRawMaterialsCosts = useRealRawMaterialsCosts;
            this.useFinalGoodBatchSize = useFinalGoodBatchSize;
            this.useOwnCoproductsCosts = useOwnCoproductsCosts;
            this.useOwnScrapCosts = useOwnScrapCosts;
        }

        /// <summary>
        /// routingCode is both written to the header and passed to CostedTreeLine.GetLines, so the
        /// saved lines are laid out on the routing the header records.
        /// </summary>
        public void SaveData(UdoType udoType, bool withLines, string routingCode)
        {
            Data.BillOfMaterials data = dataManager.Data;
            ICostedBillOfMaterials report = API.Core.Factory.UdoFactoryClass.CreateDocument(token, ObjectTypes.CostedBillOfMaterial);
            report.U_ItemCode = data.ItemCode;
            report.U_RevCode = data.RevisionCode;
            report.U_WhsCode = data.WarehouseCode;
            report.U_RtgCode = routingCode;
            report.U_CostCategoryCode = costCategoryCode;
            report.U_Quantity = data.Quantity;
            report.U_BatchSize = batchSize;
            report.U_Yield = data.Yield;
            report.U_UseRealRMCosts = useRealRawMaterialsCosts;
            report.U_UseFGBatchSize = useFinalGoodBatchSize;
            report.U_UseCPCosts = useOwnCoproductsCosts;
            report.U_UseSCCosts = useOwnScrapCosts;
            // The header totals are the final good's costs per unit: this level plus lower level,
            // less the co-product and scrap adjustment.
            CostValues costs = data.Costing;
            report.U_TCMaterial = costs.TcMaterial;
            report.U_TCResources = costs.TcResources;
            report.U_TCFixedOH = costs.TcFixedOverHead;
            report.U_TCVariableOH = costs.TcVariableOverHead;
            report.U_TCTotal = costs.TcTotal;
            // Each share is that cost's percentage of the total; for example, a material cost of
            // 30 out of a total of 120 gives 25.
            report.U_TCMaterialPrct = Share(costs.TcMaterial, costs.TcTotal);
            report.U_TCResourcesPrct = Share(costs.TcResources, costs.TcTotal);
            report.U_TCFixedOHPrct = Share(costs.TcFixedOverHead, costs.TcTotal);
            report.U_TCVariableOHPrct = Share(costs.TcVariableOverHead, costs.TcTotal);
            // Without lines, only the header is saved.
            if (withLines)
            {
                ICostedBillOfMaterialsLines lines = report.Lines;
                foreach (CostedTreeLine line in CostedTreeLine.GetLines(data, routingCode))
                {
                    if (lines.Count > 0)
                    {
                        lines.Add();
                    }
                    else
                    {
                        lines.SetCurrentLine(0);
                    }
                    // Each row keeps its level, type, guid and parent guid, so the saved lines
                    // carry the tree's parent links along with their master data codes and all
                    // four cost groups.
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
                    lines.U_Quantity = line.Quantity;
                    lines.U_ATLMaterial = line.Costing.AtlMaterial;
                    lines.U_ATLResources = line.Costing.AtlResources;
                    lines.U_ATLFixOH = line.Costing.AtlFixedOverHead;
                    lines.U_ATLVarOH = line.Costing.AtlVariableOverHead;
                    lines.U_ATLTotal = line.Costing.AtlTotal;
                    lines.U_LLMaterial = line.Costing.LlMaterial;
                    lines.U_LLResources = line.Costing.LlResources;
                    lines.U_LLFixOH = line.Costing.LlFixedOverHead;
                    lines.U_LLVarOH = line.Costing.LlVariableOverHead;
                    lines.U_LLTotal = line.Costing.LlTotal;
                    lines.U_CAMaterial = line.Costing.CaMaterial;
                    lines.U_CAResources = line.Costing.CaResources;
                    lines.U_CAFixOH = line.Costing.CaFixedOverHead;
                    lines.U_CAVarOH = line.Costing.CaVariableOverHead;
                    lines.U_CATotal = line.Costing.CaTotal;
                    lines.U_TCMaterial = line.Costing.TcMaterial;
                    lines.U_TCResources = line.Costing.TcResources;
                    lines.U_TCFixOH = line.Costing.TcFixedOverHead;
                    lines.U_TCVarOH = line.Costing.TcVariableOverHead;
                    lines.U_TCTotal = line.Costing.TcTotal;
                }
            }
            // A non-zero result from Add means failure; the document's own error text becomes the
            // exception message, and nothing is retried.
            if (report.Add() != 0)
            {
                throw new InvalidOperationException(report.ErrorDescription);
            }
        }

        /// <summary>
        /// A zero total returns 0 instead of dividing, so a final good with no costs gets every
        /// share at 0.
        /// </summary>
        private static double Share(double value, double total)
        {
            return total == 0 ? 0 : value / total * 100;
        }
    }
}
