/*
 * Declares the item costing document: a header keyed by item, revision and cost category, six
 * child line sets, a Get that loads a costing by those three values and a Revaluate that changes
 * item cost on used lines. CostingDetails, Coproducts, Scrap and RolledCostPrecision lines each
 * carry U_Use, U_WhsCode and a read-only DS_IsUsed. Members starting DS_ have getters only. The
 * header, CostingDetails and RolledCostPrecision are partial, so their members may be declared in
 * more than one place.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    /// <summary>Item costing (UDO and header DORBEFEN_OITC and its lines): an item's costs per cost category.</summary>
    public partial interface IItemCosting : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ItemCode { get; set; }
        string U_RevCode { get; set; }
        string U_CostCategoryCode { get; set; }
        string U_Sorting { get; set; }
        /// <summary>
        /// U_OptCostBatchSize is the one double on the header; its other columns are strings.
        /// </summary>
        double U_OptCostBatchSize { get; set; }
        string U_SavedCostedBomConf { get; set; }
        /// <summary>
        /// These three DS_ members have no setter, so they cannot be filled by assignment; DS_IsBom
        /// is a bool while DS_BomTableCode is a string.
        /// </summary>
        string DS_ItemValuationMethod { get; }
        string DS_BomTableCode { get; }
        bool DS_IsBom { get; }
        /// <summary>
        /// The six child collections are get-only, so lines are added through each collection,
        /// never by assigning a new one.
        /// </summary>
        IItemCostingCostingDetails CostingDetails { get; }
        IItemCostingCoproducts Coproducts { get; }
        IItemCostingScrap Scrap { get; }
        IItemCostingRolledCostPrecision RolledCostPrecision { get; }
        IItemCostingOverheadCosts OverheadCosts { get; }
        IItemCostingCostedBomLines CostedBomLines { get; }

        /// <summary>Reads the costing of the item's revision in the cost category; false when there is none.</summary>
        bool Get(string itemCode, string revision, string costCategory);

        /// <summary>Sets the item cost of the used costing lines of the warehouse (of every used line when
        /// none is given) to the new cost; each line's total moves by the same amount.</summary>
        void Revaluate(double newCost, string warehouse);
    }

    public partial interface IItemCostingCostingDetails : IUDOChildBean, IEnumerable<IItemCostingCostingDetails>
    {
        /// <summary>
        /// U_Use is a string, while DS_IsUsed is a read-only bool; the same pair appears on
        /// coproduct, scrap and rolled cost lines.
        /// </summary>
        string U_Use { get; set; }
        string U_WhsCode { get; set; }
        bool DS_IsUsed { get; }
        bool DS_IsItemOnStock { get; }
        string U_Type { get; set; }
        string U_PriceList { get; set; }
        double U_WhenZero { get; set; }
        double U_ItemCost { get; set; }
        /// <summary>
        /// Fixed and variable overhead each run through the same five columns: base, Prct,
        /// PrctCost, Other and SubTotal.
        /// </summary>
        double U_FixOH { get; set; }
        double U_FixOHPrct { get; set; }
        double U_FixOHPrctCost { get; set; }
        double U_FixOHOther { get; set; }
        double U_FixOHSubTotal { get; set; }
        double U_VarOH { get; set; }
        double U_VarOHPrct { get; set; }
        double U_VarOHPrctCost { get; set; }
        double U_VarOHOther { get; set; }
        double U_VarOHSubTotal { get; set; }
        double U_Total { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>
    /// Coproduct and scrap lines declare the same twenty-one members in the same order, but as
    /// separate interfaces, so a value of one cannot be passed where the other is expected and a
    /// change to one is not carried to the other.
    /// </summary>
    public interface IItemCostingCoproducts : IUDOChildBean, IEnumerable<IItemCostingCoproducts>
    {
        string U_Use { get; set; }
        string U_WhsCode { get; set; }
        bool DS_IsUsed { get; }
        /// <summary>
        /// U_SequenceNo is an int here and on scrap lines, but a string on costed BOM lines.
        /// </summary>
        int U_SequenceNo { get; set; }
        string U_ItemCode { get; set; }
        string U_Type { get; set; }
        string U_PriceList { get; set; }
        double U_WhenZero { get; set; }
        /// <summary>
        /// Item cost, resource cost and both overheads each come as a value, a Prct and a
        /// PrctValue, where detail lines use PrctCost instead.
        /// </summary>
        double U_ItemCost { get; set; }
        double U_ItemCostPrct { get; set; }
        double U_ItemCostPrctValue { get; set; }
        double U_RscCost { get; set; }
        double U_RscCostPrct { get; set; }
        double U_RscCostPrctValue { get; set; }
        double U_FixOH { get; set; }
        double U_FixOHPrct { get; set; }
        double U_FixOHPrctValue { get; set; }
        double U_VarOH { get; set; }
        double U_VarOHPrct { get; set; }
        double U_VarOHPrctValue { get; set; }
        string U_Remarks { get; set; }
    }

    public interface IItemCostingScrap : IUDOChildBean, IEnumerable<IItemCostingScrap>
    {
        string U_Use { get; set; }
        string U_WhsCode { get; set; }
        bool DS_IsUsed { get; }
        int U_SequenceNo { get; set; }
        string U_ItemCode { get; set; }
        string U_Type { get; set; }
        string U_PriceList { get; set; }
        double U_WhenZero { get; set; }
        double U_ItemCost { get; set; }
        double U_ItemCostPrct { get; set; }
        double U_ItemCostPrctValue { get; set; }
        double U_RscCost { get; set; }
        double U_RscCostPrct { get; set; }
        double U_RscCostPrctValue { get; set; }
        double U_FixOH { get; set; }
        double U_FixOHPrct { get; set; }
        double U_FixOHPrctValue { get; set; }
        double U_VarOH { get; set; }
        double U_VarOHPrct { get; set; }
        double U_VarOHPrctValue { get; set; }
        string U_Remarks { get; set; }
    }

    public partial interface IItemCostingRolledCostPrecision : IUDOChildBean, IEnumerable<IItemCostingRolledCostPrecision>
    {
        /// <summary>
        /// Besides U_Use and U_WhsCode, rolled cost lines also carry U_RtgCode, with
        /// DS_RoutingTableCode read-only.
        /// </summary>
        string U_Use { get; set; }
        string U_RtgCode { get; set; }
        string U_WhsCode { get; set; }
        bool DS_IsUsed { get; }
        string DS_RoutingTableCode { get; }
        /// <summary>
        /// Every ATL, LL, CA and TC column here is a string, unlike the same-named doubles on saved
        /// costed BOM lines; DS_TCTotal is the read-only double beside the string U_TCTotal.
        /// </summary>
        string U_ATLMaterial { get; set; }
        string U_ATLResources { get; set; }
        string U_ATLFixOH { get; set; }
        string U_ATLVarOH { get; set; }
        string U_ATLTotal { get; set; }
        string U_LLMaterial { get; set; }
        string U_LLResources { get; set; }
        string U_LLFixOH { get; set; }
        string U_LLVarOH { get; set; }
        string U_LLTotal { get; set; }
        string U_CAMaterial { get; set; }
        string U_CAResources { get; set; }
        string U_CAFixOH { get; set; }
        string U_CAVarOH { get; set; }
        string U_CATotal { get; set; }
        string U_TCMaterial { get; set; }
        string U_TCResources { get; set; }
        string U_TCFixOH { get; set; }
        string U_TCVarOH { get; set; }
        string U_TCTotal { get; set; }
        double DS_TCTotal { get; }
    }

    /// <summary>
    /// Overhead cost lines have no use flag; U_OverheadType and U_OverheadSubtype use the
    /// OverheadType and OverheadSubtype types, and U_Value is a double.
    /// </summary>
    public interface IItemCostingOverheadCosts : IUDOChildBean, IEnumerable<IItemCostingOverheadCosts>
    {
        string U_WhsCode { get; set; }
        string U_OverheadTypeCode { get; set; }
        string U_OverheadTypeName { get; set; }
        OverheadType U_OverheadType { get; set; }
        OverheadSubtype U_OverheadSubtype { get; set; }
        double U_Value { get; set; }
    }

    /// <summary>
    /// Costed BOM lines carry the saved costed BOM line columns, with quantity and all twenty cost
    /// columns ending in Ex, plus parent BOM, line-number and resource time columns.
    /// </summary>
    public interface IItemCostingCostedBomLines : IUDOChildBean, IEnumerable<IItemCostingCostedBomLines>
    {
        int U_LineLevel { get; set; }
        string U_LineType { get; set; }
        string U_Guid { get; set; }
        string U_ParentGuid { get; set; }
        string U_ParentBomGuid { get; set; }
        string U_BomCode { get; set; }
        string U_ParentBomCode { get; set; }
        string U_BomItemType { get; set; }
        /// <summary>
        /// U_BomLineNo, U_RtgLineNo, U_OprLineNo and U_SequenceNo are strings, so numeric order
        /// among them needs a parse.
        /// </summary>
        string U_BomLineNo { get; set; }
        string U_RtgLineNo { get; set; }
        string U_OprLineNo { get; set; }
        string U_SequenceNo { get; set; }
        string U_ItemCode { get; set; }
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        string U_RscCode { get; set; }
        string U_RevCode { get; set; }
        string U_WhsCode { get; set; }
        double U_QuantityEx { get; set; }
        string U_InventoryUoM { get; set; }
        /// <summary>
        /// Resource time comes as U_RscTime and U_RscTimeInSec strings, with U_RscTimeQty a double
        /// and U_RscTimeRate a string.
        /// </summary>
        string U_RscTime { get; set; }
        string U_RscTimeInSec { get; set; }
        double U_RscTimeQty { get; set; }
        string U_RscTimeRate { get; set; }
        string U_CostingType { get; set; }
        string U_CostingPriceListId { get; set; }
        double U_ATLMaterialEx { get; set; }
        double U_ATLResourcesEx { get; set; }
        double U_ATLFixOHEx { get; set; }
        double U_ATLVarOHEx { get; set; }
        double U_ATLTotalEx { get; set; }
        double U_LLMaterialEx { get; set; }
        double U_LLResourcesEx { get; set; }
        double U_LLFixOHEx { get; set; }
        double U_LLVarOHEx { get; set; }
        double U_LLTotalEx { get; set; }
        double U_CAMaterialEx { get; set; }
        double U_CAResourcesEx { get; set; }
        double U_CAFixOHEx { get; set; }
        double U_CAVarOHEx { get; set; }
        double U_CATotalEx { get; set; }
        double U_TCMaterialEx { get; set; }
        double U_TCResourcesEx { get; set; }
        double U_TCFixOHEx { get; set; }
        double U_TCVarOHEx { get; set; }
        double U_TCTotalEx { get; set; }
    }
}
