using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    /// <summary>
    /// An item costing has a costing line (@DORBEFEN_ITC1) for each warehouse of the item that is no drop-ship
    /// warehouse when the company keeps item costs per warehouse, else one for all warehouses ("ALL"), and a rolled
    /// cost line (@DORBEFEN_ITC5) for each of those warehouses and routing of the item's bill of materials (no
    /// routing when it has none), as the costing screen, the roll-over and the roll-up read them. A costing gets them
    /// when it is shown or saved without them: used, of the item's default cost type (its item details', else the
    /// general settings'), their costs taken as Update Costs takes them. The screen shows the item's name, unit,
    /// valuation method, its bill's batch size and default routing beside them; its handlers read the costing with
    /// what was typed into its lines.
    /// </summary>
    [UDOObject(ObjectTypes.ItemCosting, ObjectTypes.ctItemCosting, ObjectTypes.pf_ItemCosting, ObjectTypes.DORBEFEN_OITC, ObjectTypes.ProductCostingHeader)]
    public partial class ItemCosting : UDOBean, IItemCosting, UIUDOBean
    {
        private static readonly Dictionary<string, string> ValuationMethods = new Dictionary<string, string>
        {
            { "S", "Standard" }, { "A", "Moving Average" }, { "F", "FIFO" }, { "B", "Serial/Batch" },
        };

        private readonly ItemCostingCostingDetails costingDetails;
        private readonly ItemCostingCoproducts coproducts;
        private readonly ItemCostingScrap scrap;
        private readonly ItemCostingRolledCostPrecision rolledCostPrecision;
        private readonly ItemCostingOverheadCosts overheadCosts;
        private readonly ItemCostingCostedBomLines costedBomLines;

        public ItemCosting(string token) : base(token)
        {
            costingDetails = RegisterChild(new ItemCostingCostingDetails(this), "CostingDetails");
            coproducts = RegisterChild(new ItemCostingCoproducts(this), "Coproducts");
            scrap = RegisterChild(new ItemCostingScrap(this), "Scrap");
            rolledCostPrecision = RegisterChild(new ItemCostingRolledCostPrecision(this), "RolledCostPrecision");
            overheadCosts = RegisterChild(new ItemCostingOverheadCosts(this), "OverheadCosts");
            costedBomLines = RegisterChild(new ItemCostingCostedBomLines(this), "CostedBomLines");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OITC"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OITC"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }

        public bool Get(string itemCode, string revision, string costCategory)
        {
            string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "Code",
                new[] { "U_ItemCode", "U_RevCode", "U_CostCategoryCode" }, new object[] { itemCode, revision ?? string.Empty, costCategory });
            return !string.IsNullOrEmpty(code) && GetByKey(code) == 0;
        }

        public void Revaluate(double newCost, string warehouse)
        {
            foreach (IItemCostingCostingDetails line in costingDetails)
            {
                if (line.DS_IsUsed && (string.IsNullOrEmpty(warehouse) || line.U_WhsCode == warehouse))
                {
                    line.U_Total += newCost - line.U_ItemCost;
                    line.U_ItemCost = newCost;
                }
            }
        }

        /// <summary>The item's valuation method as the item master holds it (S standard, A moving average, F FIFO).</summary>
        public string DS_ItemValuationMethod
        {
            get { return QueryManager.ExecuteSimpleQuery<string>(Token, "OITM", "EvalSystem", "ItemCode", U_ItemCode) ?? string.Empty; }
        }

        /// <summary>The key (Code) of the bill of materials of the item and revision; empty when it has none.</summary>
        public string DS_BomTableCode
        {
            get
            {
                return QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OBOM", "Code",
                    new[] { "U_ItemCode", "U_Revision" }, new object[] { U_ItemCode, U_RevCode }) ?? string.Empty;
            }
        }

        /// <summary>Whether the item and revision have a bill of materials.</summary>
        public bool DS_IsBom
        {
            get { return !string.IsNullOrEmpty(DS_BomTableCode); }
        }
        public string U_CostCategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Sorting { get { return Get<string>(); } set { Set(value); } }
        public double U_OptCostBatchSize { get { return Get<double>(); } set { Set(value); } }
        public string U_SavedCostedBomConf { get { return Get<string>(); } set { Set(value); } }

        public IItemCostingCostingDetails CostingDetails { get { return costingDetails; } }
        public IItemCostingCoproducts Coproducts { get { return coproducts; } }
        public IItemCostingScrap Scrap { get { return scrap; } }
        public IItemCostingRolledCostPrecision RolledCostPrecision { get { return rolledCostPrecision; } }
        public IItemCostingOverheadCosts OverheadCosts { get { return overheadCosts; } }
        public IItemCostingCostedBomLines CostedBomLines { get { return costedBomLines; } }

        void UIUDOBean.LoadFromForm(Form form)
        {
            LoadFromForm(form, true);
        }

        void UIUDOBean.LoadToForm(Form form)
        {
            CompleteLines();
            LoadToForm(form);
            UserDataSources sources = form.DataSources.UserDataSources;
            sources.Item("OITCItmNm").ValueEx = QueryManager.ExecuteSimpleQuery<string>(Token, "OITM", "ItemName", "ItemCode", U_ItemCode) ?? string.Empty;
            sources.Item("OITCItmUm").ValueEx = QueryManager.ExecuteSimpleQuery<string>(Token, "OITM", "InvntryUom", "ItemCode", U_ItemCode) ?? string.Empty;
            string valuation;
            sources.Item("OITCItmVN").ValueEx = ValuationMethods.TryGetValue(DS_ItemValuationMethod, out valuation) ? valuation : string.Empty;
            object batchSize = QueryManager.ExecuteSimpleQuery<object>(Token, "@DORBEFEN_OBOM", "U_BatchSize", "Code", DS_BomTableCode);
            sources.Item("OITCBtSize").ValueEx = batchSize == null || batchSize is DBNull ? "0" : Convert.ToString(batchSize, System.Globalization.CultureInfo.InvariantCulture);
            sources.Item("DRtgCode").ValueEx = DS_DefaultRoutingCode;
        }

        public override bool LoadToFormBeforeAdd(Form form)
        {
            CompleteLines();
            return base.LoadToFormBeforeAdd(form);
        }

        public override int Add()
        {
            CompleteLines();
            return base.Add();
        }

        /// <summary>Adds the costing and rolled cost lines a costing of an item lacks (see the class).</summary>
        private void CompleteLines()
        {
            if (string.IsNullOrEmpty(U_ItemCode))
            {
                return;
            }
            List<string> warehouses = CostingTools.GetIsItemCostManagedPerWarehouse(Token)
                ? CylaLia.ProcessForce.API.Tools.ItemUtils.GetItemNonDropShipWarehouses(Token, U_ItemCode)
                : new List<string> { "ALL" };
            if (rolledCostPrecision.Count == 0)
            {
                var routings = new List<string>();
                using (var rs = new CTRecordset(Token))
                {
                    rs.DoQuery("SELECT \"U_RtgCode\" FROM \"@DORBEFEN_BOM11\" WHERE \"Code\" = @p0 ORDER BY \"LineId\"", DS_BomTableCode);
                    for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                    {
                        routings.Add(Convert.ToString(rs.Fields.Item(0).Value));
                    }
                }
                if (routings.Count == 0)
                {
                    routings.Add(string.Empty);
                }
                foreach (string warehouse in warehouses)
                {
                    foreach (string routing in routings)
                    {
                        rolledCostPrecision.Add();
                        rolledCostPrecision.U_Use = "Y";
                        rolledCostPrecision.U_WhsCode = warehouse;
                        rolledCostPrecision.U_RtgCode = routing;
                    }
                }
            }
            if (costingDetails.Count == 0 && warehouses.Count > 0)
            {
                string costType = QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OIDT", "U_DfltCostType", "U_ItemCode", U_ItemCode);
                if (string.IsNullOrEmpty(costType))
                {
                    costType = QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_CONFIG", "U_DfltCostType");
                }
                foreach (string warehouse in warehouses)
                {
                    costingDetails.Add();
                    costingDetails.U_Use = "Y";
                    costingDetails.U_WhsCode = warehouse;
                    costingDetails.U_Type = costType;
                }
                Refresh();
            }
        }
    }

    public partial class ItemCostingCostingDetails : ChildBeans<IItemCostingCostingDetails>, IItemCostingCostingDetails
    {
        public ItemCostingCostingDetails(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ITC1"; }
        }

        public string U_Use { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Whether the line is used (U_Use "Y").</summary>
        public bool DS_IsUsed
        {
            get { return U_Use == "Y"; }
        }

        /// <summary>Whether the item is on stock in the line's warehouse; in all warehouses together when the
        /// line stands for all of them ("ALL" or none).</summary>
        public bool DS_IsItemOnStock
        {
            get
            {
                string itemCode = ((ItemCosting)MasterBean).U_ItemCode;
                string warehouse = U_WhsCode;
                using (var recordset = new CTRecordset(MasterBean.Token))
                {
                    if (string.IsNullOrEmpty(warehouse) || warehouse == "ALL")
                        recordset.DoQuery("SELECT COALESCE(SUM(\"OnHand\"), 0) FROM \"OITW\" WHERE \"ItemCode\" = @p0", itemCode);
                    else
                        recordset.DoQuery("SELECT COALESCE(SUM(\"OnHand\"), 0) FROM \"OITW\" WHERE \"ItemCode\" = @p0 AND \"WhsCode\" = @p1", itemCode, warehouse);
                    return Convert.ToDouble(recordset.Fields.Item(0).Value, System.Globalization.CultureInfo.InvariantCulture) > 0;
                }
            }
        }
        public string U_Type { get { return Get<string>(); } set { Set(value); } }
        public string U_PriceList { get { return Get<string>(); } set { Set(value); } }
        public double U_WhenZero { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCost { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrctCost { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHOther { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHSubTotal { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrctCost { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHOther { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHSubTotal { get { return Get<double>(); } set { Set(value); } }
        public double U_Total { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemCostingCoproducts : ChildBeans<IItemCostingCoproducts>, IItemCostingCoproducts
    {
        public ItemCostingCoproducts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ITC2"; }
        }

        public string U_Use { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Whether the line is used (U_Use "Y").</summary>
        public bool DS_IsUsed
        {
            get { return U_Use == "Y"; }
        }
        public int U_SequenceNo { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Type { get { return Get<string>(); } set { Set(value); } }
        public string U_PriceList { get { return Get<string>(); } set { Set(value); } }
        public double U_WhenZero { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCost { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCostPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCostPrctValue { get { return Get<double>(); } set { Set(value); } }
        public double U_RscCost { get { return Get<double>(); } set { Set(value); } }
        public double U_RscCostPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_RscCostPrctValue { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrctValue { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrctValue { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemCostingScrap : ChildBeans<IItemCostingScrap>, IItemCostingScrap
    {
        public ItemCostingScrap(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ITC3"; }
        }

        public string U_Use { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Whether the line is used (U_Use "Y").</summary>
        public bool DS_IsUsed
        {
            get { return U_Use == "Y"; }
        }
        public int U_SequenceNo { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Type { get { return Get<string>(); } set { Set(value); } }
        public string U_PriceList { get { return Get<string>(); } set { Set(value); } }
        public double U_WhenZero { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCost { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCostPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_ItemCostPrctValue { get { return Get<double>(); } set { Set(value); } }
        public double U_RscCost { get { return Get<double>(); } set { Set(value); } }
        public double U_RscCostPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_RscCostPrctValue { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrctValue { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrctValue { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class ItemCostingRolledCostPrecision : ChildBeans<IItemCostingRolledCostPrecision>, IItemCostingRolledCostPrecision
    {
        public ItemCostingRolledCostPrecision(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ITC5"; }
        }

        public string U_Use { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Whether the line is used (U_Use "Y").</summary>
        public bool DS_IsUsed
        {
            get { return U_Use == "Y"; }
        }

        /// <summary>The key (Code) of the line's routing; empty when the line has none.</summary>
        public string DS_RoutingTableCode
        {
            get
            {
                if (string.IsNullOrEmpty(U_RtgCode))
                    return string.Empty;
                return QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "@DORBEFEN_ORTG", "Code", "U_RtgCode", U_RtgCode) ?? string.Empty;
            }
        }
        public string U_ATLMaterial { get { return Get<string>(); } set { Set(value); } }
        public string U_ATLResources { get { return Get<string>(); } set { Set(value); } }
        public string U_ATLFixOH { get { return Get<string>(); } set { Set(value); } }
        public string U_ATLVarOH { get { return Get<string>(); } set { Set(value); } }
        public string U_ATLTotal { get { return Get<string>(); } set { Set(value); } }
        public string U_LLMaterial { get { return Get<string>(); } set { Set(value); } }
        public string U_LLResources { get { return Get<string>(); } set { Set(value); } }
        public string U_LLFixOH { get { return Get<string>(); } set { Set(value); } }
        public string U_LLVarOH { get { return Get<string>(); } set { Set(value); } }
        public string U_LLTotal { get { return Get<string>(); } set { Set(value); } }
        public string U_CAMaterial { get { return Get<string>(); } set { Set(value); } }
        public string U_CAResources { get { return Get<string>(); } set { Set(value); } }
        public string U_CAFixOH { get { return Get<string>(); } set { Set(value); } }
        public string U_CAVarOH { get { return Get<string>(); } set { Set(value); } }
        public string U_CATotal { get { return Get<string>(); } set { Set(value); } }
        public string U_TCMaterial { get { return Get<string>(); } set { Set(value); } }
        public string U_TCResources { get { return Get<string>(); } set { Set(value); } }
        public string U_TCFixOH { get { return Get<string>(); } set { Set(value); } }
        public string U_TCVarOH { get { return Get<string>(); } set { Set(value); } }
        public string U_TCTotal { get { return Get<string>(); } set { Set(value); } }

        /// <summary>The line's total cost (U_TCTotal, kept as text) as a number; 0 when empty.</summary>
        public double DS_TCTotal
        {
            get { return string.IsNullOrEmpty(U_TCTotal) ? 0 : Convert.ToDouble(U_TCTotal, System.Globalization.CultureInfo.InvariantCulture); }
        }
    }

    public class ItemCostingOverheadCosts : ChildBeans<IItemCostingOverheadCosts>, IItemCostingOverheadCosts
    {
        public ItemCostingOverheadCosts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ITC6"; }
        }

        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OverheadTypeCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OverheadTypeName { get { return Get<string>(); } set { Set(value); } }
        public OverheadType U_OverheadType { get { return Get<OverheadType>(); } set { Set(value); } }
        public OverheadSubtype U_OverheadSubtype { get { return Get<OverheadSubtype>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }
    }

    public class ItemCostingCostedBomLines : ChildBeans<IItemCostingCostedBomLines>, IItemCostingCostedBomLines
    {
        public ItemCostingCostedBomLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ITC7"; }
        }

        public int U_LineLevel { get { return Get<int>(); } set { Set(value); } }
        public string U_LineType { get { return Get<string>(); } set { Set(value); } }
        public string U_Guid { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentGuid { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentBomGuid { get { return Get<string>(); } set { Set(value); } }
        public string U_BomCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentBomCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BomItemType { get { return Get<string>(); } set { Set(value); } }
        public string U_BomLineNo { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgLineNo { get { return Get<string>(); } set { Set(value); } }
        public string U_OprLineNo { get { return Get<string>(); } set { Set(value); } }
        public string U_SequenceNo { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public double U_QuantityEx { get { return Get<double>(); } set { Set(value); } }
        public string U_InventoryUoM { get { return Get<string>(); } set { Set(value); } }
        public string U_RscTime { get { return Get<string>(); } set { Set(value); } }
        public string U_RscTimeInSec { get { return Get<string>(); } set { Set(value); } }
        public double U_RscTimeQty { get { return Get<double>(); } set { Set(value); } }
        public string U_RscTimeRate { get { return Get<string>(); } set { Set(value); } }
        public string U_CostingType { get { return Get<string>(); } set { Set(value); } }
        public string U_CostingPriceListId { get { return Get<string>(); } set { Set(value); } }
        public double U_ATLMaterialEx { get { return Get<double>(); } set { Set(value); } }
        public double U_ATLResourcesEx { get { return Get<double>(); } set { Set(value); } }
        public double U_ATLFixOHEx { get { return Get<double>(); } set { Set(value); } }
        public double U_ATLVarOHEx { get { return Get<double>(); } set { Set(value); } }
        public double U_ATLTotalEx { get { return Get<double>(); } set { Set(value); } }
        public double U_LLMaterialEx { get { return Get<double>(); } set { Set(value); } }
        public double U_LLResourcesEx { get { return Get<double>(); } set { Set(value); } }
        public double U_LLFixOHEx { get { return Get<double>(); } set { Set(value); } }
        public double U_LLVarOHEx { get { return Get<double>(); } set { Set(value); } }
        public double U_LLTotalEx { get { return Get<double>(); } set { Set(value); } }
        public double U_CAMaterialEx { get { return Get<double>(); } set { Set(value); } }
        public double U_CAResourcesEx { get { return Get<double>(); } set { Set(value); } }
        public double U_CAFixOHEx { get { return Get<double>(); } set { Set(value); } }
        public double U_CAVarOHEx { get { return Get<double>(); } set { Set(value); } }
        public double U_CATotalEx { get { return Get<double>(); } set { Set(value); } }
        public double U_TCMaterialEx { get { return Get<double>(); } set { Set(value); } }
        public double U_TCResourcesEx { get { return Get<double>(); } set { Set(value); } }
        public double U_TCFixOHEx { get { return Get<double>(); } set { Set(value); } }
        public double U_TCVarOHEx { get { return Get<double>(); } set { Set(value); } }
        public double U_TCTotalEx { get { return Get<double>(); } set { Set(value); } }
    }
}
