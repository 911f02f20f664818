/*
 * Loads and saves an item costing record with its six child line tables, and keeps its costing
 * lines and rolled cost rows in step. Before the record is shown on the screen or added,
 * CompleteLines creates any missing rolled cost rows and costing lines, and calls Refresh when it
 * has just made costing lines. Refresh sets each costing line's item cost from its cost type and
 * recalculates the line's overheads and total. It then takes the at-this-level material and
 * overheads out of every used rolled cost row and adds back the values of the matching warehouse's
 * costing line, so the two steps must run in that order. Rolled costs are stored as text and
 * handled through decimal properties, and each DS_ property runs a database query every time it is
 * read.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System.Linq;
using System.Globalization;
using CylaLia.Core.Exceptions;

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
        /// <summary>
        /// Maps the valuation letter from the item master to the text shown on the screen;
        /// LoadToForm shows an empty text for any letter not in this map.
        /// </summary>
        private static readonly Dictionary<string, string> ValuationMethods = new Dictionary<string, string>
        {
            { "S", "Standard" }, { "A", "Moving Average" }, { "F", "FIFO" }, { "B", "Serial/Batch" },
        };

        /// <summary>
        /// Typed references to the registered children, so CompleteLines can call Count and Add on
        /// them directly; the public properties below expose the same objects through their
        /// interfaces.
        /// </summary>
        private readonly ItemCostingCostingDetails costingDetails;
        private readonly ItemCostingCoproducts coproducts;
        private readonly ItemCostingScrap scrap;
        private readonly ItemCostingRolledCostPrecision rolledCostPrecision;
        private readonly ItemCostingOverheadCosts overheadCosts;
        private readonly ItemCostingCostedBomLines costedBomLines;

        /// <summary>
        /// Every child collection is registered here under a fixed name, so each costing holds its
        /// own six line collections from the moment it is built.
        /// </summary>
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

        /// <summary>
        /// Given without the leading "@"; Get adds it to query the user table.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_OITC"; }
        }

        /// <summary>
        /// The record key: Get looks it up by item, revision and cost category and loads the record
        /// with it through GetByKey.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Finds the costing of an item, revision and cost category and loads it into this bean;
        /// returns false when no such costing exists or loading fails.
        /// </summary>
        public bool Get(string itemCode, string revision, string costCategory)
        {
            // A null revision is matched as an empty revision code, so an item without revisions
            // can still be found.
            string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "Code",
                new[] { "U_ItemCode", "U_RevCode", "U_CostCategoryCode" }, new object[] { itemCode, revision ?? string.Empty, costCategory });
            // GetByKey is called only when a code was found, and counts as success only when it
            // returns 0.
            return !string.IsNullOrEmpty(code) && GetByKey(code) == 0;
        }

        /// <summary>
        /// Sets a new item cost on the used costing lines of one warehouse, or on every used line
        /// when the warehouse is null or empty.
        /// </summary>
        public void Revaluate(double newCost, string warehouse)
        {
            foreach (IItemCostingCostingDetails line in costingDetails)
            {
                if (line.DS_IsUsed && (string.IsNullOrEmpty(warehouse) || line.U_WhsCode == warehouse))
                {
                    // The total moves by the change in item cost, e.g. cost 10 and total 15 with a
                    // new cost of 12 gives total 17; the percentage overheads are not recalculated
                    // here.
                    line.U_Total += newCost - line.U_ItemCost;
                    line.U_ItemCost = newCost;
                }
            }
        }

        /// <summary>The item's valuation method as the item master holds it (S standard, A moving average, F FIFO).</summary>
        public string DS_ItemValuationMethod
        {
            // Queried on every read; a missing item gives an empty string instead of null.
            get { return QueryManager.ExecuteSimpleQuery<string>(Token, "OITM", "EvalSystem", "ItemCode", U_ItemCode) ?? string.Empty; }
        }

        /// <summary>The key (Code) of the bill of materials of the item and revision; empty when it has none.</summary>
        public string DS_BomTableCode
        {
            get
            {
                // Matches both item and revision, so each revision of an item has its own bill.
                return QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OBOM", "Code",
                    new[] { "U_ItemCode", "U_Revision" }, new object[] { U_ItemCode, U_RevCode }) ?? string.Empty;
            }
        }

        /// <summary>Whether the item and revision have a bill of materials.</summary>
        public bool DS_IsBom
        {
            // Each read runs the bill query again through DS_BomTableCode.
            get { return !string.IsNullOrEmpty(DS_BomTableCode); }
        }
        public string U_CostCategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Sorting { get { return Get<string>(); } set { Set(value); } }
        public double U_OptCostBatchSize { get { return Get<double>(); } set { Set(value); } }
        public string U_SavedCostedBomConf { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Callers get the interface views; the class keeps its concrete fields for internal use.
        /// </summary>
        public IItemCostingCostingDetails CostingDetails { get { return costingDetails; } }
        public IItemCostingCoproducts Coproducts { get { return coproducts; } }
        public IItemCostingScrap Scrap { get { return scrap; } }
        public IItemCostingRolledCostPrecision RolledCostPrecision { get { return rolledCostPrecision; } }
        public IItemCostingOverheadCosts OverheadCosts { get { return overheadCosts; } }
        public IItemCostingCostedBomLines CostedBomLines { get { return costedBomLines; } }

        /// <summary>
        /// Explicit interface member, so the screen loads through this path while the bean's own
        /// LoadFromForm overloads stay as they are.
        /// </summary>
        void UIUDOBean.LoadFromForm(Form form)
        {
            LoadFromForm(form, true);
        }

        /// <summary>
        /// Fills the screen: first completes the lines, then loads the record, then fills the
        /// read-only fields that are not stored on the costing.
        /// </summary>
        void UIUDOBean.LoadToForm(Form form)
        {
            // Runs before LoadToForm so that lines created here already appear on the screen.
            CompleteLines();
            LoadToForm(form);
            UserDataSources sources = form.DataSources.UserDataSources;
            // Name and unit are read from the item master on each load; an unknown item shows
            // empty fields.
            sources.Item("OITCItmNm").ValueEx = QueryManager.ExecuteSimpleQuery<string>(Token, "OITM", "ItemName", "ItemCode", U_ItemCode) ?? string.Empty;
            sources.Item("OITCItmUm").ValueEx = QueryManager.ExecuteSimpleQuery<string>(Token, "OITM", "InvntryUom", "ItemCode", U_ItemCode) ?? string.Empty;
            string valuation;
            // DS_ItemValuationMethod never returns null, so TryGetValue always gets a key; an
            // unknown letter shows an empty text.
            sources.Item("OITCItmVN").ValueEx = ValuationMethods.TryGetValue(DS_ItemValuationMethod, out valuation) ? valuation : string.Empty;
            // Read as object because the column may come back as null or DBNull when there is no
            // bill or no batch size.
            object batchSize = QueryManager.ExecuteSimpleQuery<object>(Token, "@DORBEFEN_OBOM", "U_BatchSize", "Code", DS_BomTableCode);
            // With no value the field shows "0"; otherwise the value is written in invariant
            // format, e.g. 2.5 shows as "2.5" whatever the user's culture.
            sources.Item("OITCBtSize").ValueEx = batchSize == null || batchSize is DBNull ? "0" : Convert.ToString(batchSize, System.Globalization.CultureInfo.InvariantCulture);
            sources.Item("DRtgCode").ValueEx = DS_DefaultRoutingCode;
        }

        /// <summary>
        /// A new costing filled into the screen before it is added also gets its default lines.
        /// </summary>
        public override bool LoadToFormBeforeAdd(Form form)
        {
            CompleteLines();
            return base.LoadToFormBeforeAdd(form);
        }

        /// <summary>
        /// A costing added without lines is saved with its default lines already made.
        /// </summary>
        public override int Add()
        {
            CompleteLines();
            return base.Add();
        }

        /// <summary>Adds the costing and rolled cost lines a costing of an item lacks (see the class).</summary>
        private void CompleteLines()
        {
            // Nothing can be derived without an item, so such a costing is left as it is.
            if (string.IsNullOrEmpty(U_ItemCode))
            {
                return;
            }
            // With costs kept per warehouse each non-drop-ship warehouse gets its own lines,
            // otherwise one "ALL" stands for all of them; the class is named in full because
            // another ItemUtils is also used in this file.
            List<string> warehouses = CostingTools.GetIsItemCostManagedPerWarehouse(Token)
                ? CylaLia.ProcessForce.API.Tools.ItemUtils.GetItemNonDropShipWarehouses(Token, U_ItemCode)
                : new List<string> { "ALL" };
            // Rolled cost rows are made only when the costing has none, so existing rows are never
            // duplicated; they come before the costing lines so that the Refresh call below finds
            // them.
            if (rolledCostPrecision.Count == 0)
            {
                var routings = new List<string>();
                using (var rs = new CTRecordset(Token))
                {
                    // Routings are taken in the order of their bill lines, which sets the order of
                    // rolled cost rows within each warehouse.
                    rs.DoQuery("SELECT \"U_RtgCode\" FROM \"@DORBEFEN_BOM11\" WHERE \"Code\" = @p0 ORDER BY \"LineId\"", DS_BomTableCode);
                    // The counter and MoveNext advance together, so the loop reads exactly
                    // RecordCount rows.
                    for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                    {
                        routings.Add(Convert.ToString(rs.Fields.Item(0).Value));
                    }
                }
                // A bill with no routing, or no bill at all, still gives one row per warehouse,
                // with an empty routing code.
                if (routings.Count == 0)
                {
                    routings.Add(string.Empty);
                }
                // Makes one row for each pair, warehouse by warehouse; 2 warehouses and 3 routings
                // give 6 rows.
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
            // Costing lines are made only when there are none, and only when there is at least one
            // warehouse to make them for.
            if (costingDetails.Count == 0 && warehouses.Count > 0)
            {
                // The item details' default cost type wins; the general settings' one is used only
                // when the item has none.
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
                // Gives the new lines their item costs, overheads and totals and adds their share
                // into the rolled cost rows; the returned result is not checked.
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
            // String equality is ordinal and case-sensitive, so null, empty or lowercase "y" all
            // read as unused.
            get { return U_Use == "Y"; }
        }

        /// <summary>Whether the item is on stock in the line's warehouse; in all warehouses together when the
        /// line stands for all of them ("ALL" or none).</summary>
        public bool DS_IsItemOnStock
        {
            get
            {
                // The master bean is cast to ItemCosting to reach the item code, so this property
                // works only under an item costing.
                string itemCode = ((ItemCosting)MasterBean).U_ItemCode;
                string warehouse = U_WhsCode;
                using (var recordset = new CTRecordset(MasterBean.Token))
                {
                    // A line for all warehouses sums stock across every warehouse of the item.
                    if (string.IsNullOrEmpty(warehouse) || warehouse == "ALL")
                        recordset.DoQuery("SELECT COALESCE(SUM(\"OnHand\"), 0) FROM \"OITW\" WHERE \"ItemCode\" = @p0", itemCode);
                    else
                        recordset.DoQuery("SELECT COALESCE(SUM(\"OnHand\"), 0) FROM \"OITW\" WHERE \"ItemCode\" = @p0 AND \"WhsCode\" = @p1", itemCode, warehouse);
                    // COALESCE makes an item with no warehouse rows read as 0, so the answer is
                    // false; a negative total is also false.
                    return Convert.ToDouble(recordset.Fields.Item(0).Value, System.Globalization.CultureInfo.InvariantCulture) > 0;
                }
            }
        }
        public string U_Type { get { return Get<string>(); } set { Set(value); } }
        public string U_PriceList { get { return Get<string>(); } set { Set(value); } }
        public double U_WhenZero { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// The base that Recalculate derives the percentage overheads and the total from, and the
        /// material share that RecalculateRolledCosts adds to rolled costs.
        /// </summary>
        public double U_ItemCost { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHPrctCost { get { return Get<double>(); } set { Set(value); } }
        public double U_FixOHOther { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// Set by Recalculate and added by RecalculateRolledCosts into the fixed overhead of the
        /// rolled cost rows; the variable subtotal below works the same way.
        /// </summary>
        public double U_FixOHSubTotal { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrct { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHPrctCost { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHOther { get { return Get<double>(); } set { Set(value); } }
        public double U_VarOHSubTotal { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// Item cost plus both overhead subtotals after Recalculate; Revaluate moves it only by the
        /// change in item cost.
        /// </summary>
        public double U_Total { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Coproduct lines of table DORBEFEN_ITC2, each with a sequence, an item, a cost type and price
    /// list, and an amount, percentage and percentage value for item, resource and both overhead
    /// costs.
    /// </summary>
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

    /// <summary>
    /// Scrap lines of table DORBEFEN_ITC3, with the same fields as the coproduct lines.
    /// </summary>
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
        /// <summary>
        /// Empty on rows that CompleteLines made for a bill without routings.
        /// </summary>
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// A warehouse code, or "ALL" when costs are not kept per warehouse; RecalculateRolledCosts
        /// pairs each row with the costing line of the same code.
        /// </summary>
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
                // An empty routing returns at once without a query.
                if (string.IsNullOrEmpty(U_RtgCode))
                    return string.Empty;
                return QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "@DORBEFEN_ORTG", "Code", "U_RtgCode", U_RtgCode) ?? string.Empty;
            }
        }
        /// <summary>
        /// Neutralize and RecalculateRolledCosts change only the ATL and TC material, overhead and
        /// total fields; the resources fields and the LL and CA groups keep their values.
        /// </summary>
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

    /// <summary>
    /// Overhead lines of table DORBEFEN_ITC6, each giving a value for one overhead type of a
    /// warehouse.
    /// </summary>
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
        /// <summary>
        /// The type and subtype are read and written as the enums, so the stored values must match
        /// their members.
        /// </summary>
        public OverheadType U_OverheadType { get { return Get<OverheadType>(); } set { Set(value); } }
        public OverheadSubtype U_OverheadSubtype { get { return Get<OverheadSubtype>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }
    }

    /// <summary>
    /// Costed bill lines of table DORBEFEN_ITC7; unlike the rolled cost rows, their amounts are
    /// held as doubles in the fields with an Ex suffix.
    /// </summary>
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

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    public partial interface IItemCosting
    {
        /// <summary>Recalculates every costing details line (its overheads and total from its item cost).</summary>
        void RecalculateCostingDetails();

        /// <summary>Takes the costing details' share out of the used rolled costs of the warehouses (of every
        /// warehouse when none are given): their at-this-level material and overheads go to zero and the
        /// at-this-level and total costs drop by as much.</summary>
        void NeutralizeRolledCosts(List<string> warehouses = null);

        /// <summary>Puts the costing details' share into the used rolled costs of the warehouses (of every
        /// warehouse when none are given): each row gains its warehouse's used costing line's item cost on
        /// material, its fixed and variable overhead subtotals on the overheads, at this level and in the total
        /// cost, as the item costing screen moves them when a costing line is edited.</summary>
        void RecalculateRolledCosts(List<string> warehouses = null);
    }

    public partial class ItemCosting
    {
        /// <summary>
        /// Recalculates every line, used or not, and does not touch the rolled costs.
        /// </summary>
        public void RecalculateCostingDetails()
        {
            foreach (IItemCostingCostingDetails line in CostingDetails)
            {
                line.Recalculate();
            }
        }

        /// <summary>
        /// Only used rows are changed; a null list selects them in every warehouse.
        /// </summary>
        public void NeutralizeRolledCosts(List<string> warehouses = null)
        {
            foreach (IItemCostingRolledCostPrecision row in UsedRolledCosts(warehouses))
            {
                row.Neutralize();
            }
        }

        /// <summary>
        /// Adds to whatever each row holds, so running it twice without NeutralizeRolledCosts in
        /// between would count a line's share twice.
        /// </summary>
        public void RecalculateRolledCosts(List<string> warehouses = null)
        {
            foreach (IItemCostingRolledCostPrecision row in UsedRolledCosts(warehouses))
            {
                // The first used costing line of the row's warehouse is taken; with costs for all
                // warehouses both sides hold "ALL".
                IItemCostingCostingDetails line = CostingDetails.FirstOrDefault(x => x.DS_IsUsed && x.U_WhsCode == row.U_WhsCode);
                // A row whose warehouse has no used costing line keeps its values.
                if (line == null)
                {
                    continue;
                }
                // The doubles are cast to decimal before adding, so the sums are done in decimal;
                // a NaN, infinite or out-of-range value throws an OverflowException.
                decimal material = (decimal)line.U_ItemCost, fixOH = (decimal)line.U_FixOHSubTotal, varOH = (decimal)line.U_VarOHSubTotal;
                // For example, a row at 0 after neutralizing, with item cost 12, fixed subtotal 3
                // and variable subtotal 1, gets material 12, fixed overhead 3, variable overhead 1
                // and 16 added to both totals.
                row.ATLMaterial = row.ATLMaterial + material;
                row.ATLFixOH = row.ATLFixOH + fixOH;
                row.ATLVarOH = row.ATLVarOH + varOH;
                row.ATLTotal = row.ATLTotal + material + fixOH + varOH;
                // The same amounts are added to the total costs, so they keep agreeing with the
                // at-this-level change.
                row.TCMaterial = row.TCMaterial + material;
                row.TCFixOH = row.TCFixOH + fixOH;
                row.TCVarOH = row.TCVarOH + varOH;
                row.TCTotal = row.TCTotal + material + fixOH + varOH;
            }
        }

        /// <summary>
        /// A lazy filter: a null list selects every used row, an empty list selects none, and
        /// warehouse codes must match exactly.
        /// </summary>
        private IEnumerable<IItemCostingRolledCostPrecision> UsedRolledCosts(List<string> warehouses)
        {
            return RolledCostPrecision.Where(x => x.DS_IsUsed && (warehouses == null || warehouses.Contains(x.U_WhsCode)));
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    public partial interface IItemCostingCostingDetails
    {
        /// <summary>Recalculates the current line's overheads from its item cost and its totals.</summary>
        void Recalculate();
    }

    public partial interface IItemCostingRolledCostPrecision
    {
        /// <summary>
        /// A decimal view of the text-stored rolled costs, used by Neutralize and
        /// RecalculateRolledCosts.
        /// </summary>
        decimal ATLMaterial { get; set; }
        decimal ATLFixOH { get; set; }
        decimal ATLVarOH { get; set; }
        decimal ATLTotal { get; set; }
        decimal TCMaterial { get; set; }
        decimal TCFixOH { get; set; }
        decimal TCVarOH { get; set; }
        decimal TCTotal { get; set; }
    }

    public partial class ItemCostingCostingDetails
    {
        /// <summary>
        /// The current line's overheads and total from its item cost: each percentage overhead is that
        /// percentage of the item cost (Fixed/Variable O/H % Cost), each overhead subtotal is its own
        /// value, its other value and its percentage cost, and the total is the item cost and both
        /// subtotals.
        /// </summary>
        public void Recalculate()
        {
            // For example, item cost 100 and 10% gives a percentage cost of 10; with 5 as its own
            // value and 2 as other, the fixed subtotal is 17.
            U_FixOHPrctCost = U_ItemCost * U_FixOHPrct / 100.0;
            U_VarOHPrctCost = U_ItemCost * U_VarOHPrct / 100.0;
            U_FixOHSubTotal = U_FixOH + U_FixOHOther + U_FixOHPrctCost;
            U_VarOHSubTotal = U_VarOH + U_VarOHOther + U_VarOHPrctCost;
            // Continuing the example, a variable percentage of 5% and no other variable values
            // give a subtotal of 5, so the total is 100 + 17 + 5 = 122.
            U_Total = U_ItemCost + U_FixOHSubTotal + U_VarOHSubTotal;
        }
    }

    public partial class ItemCostingRolledCostPrecision
    {
        // The rolled costs are kept as text to hold their full precision; these are them as numbers.
        public decimal ATLMaterial { get { return ToDecimal(U_ATLMaterial); } set { U_ATLMaterial = ToText(value); } }
        /// <summary>
        /// Each setter writes the text field at once, so a read right after a write returns the new
        /// value; Neutralize relies on this by reading the values before zeroing them.
        /// </summary>
        public decimal ATLFixOH { get { return ToDecimal(U_ATLFixOH); } set { U_ATLFixOH = ToText(value); } }
        public decimal ATLVarOH { get { return ToDecimal(U_ATLVarOH); } set { U_ATLVarOH = ToText(value); } }
        public decimal ATLTotal { get { return ToDecimal(U_ATLTotal); } set { U_ATLTotal = ToText(value); } }
        public decimal TCMaterial { get { return ToDecimal(U_TCMaterial); } set { U_TCMaterial = ToText(value); } }
        public decimal TCFixOH { get { return ToDecimal(U_TCFixOH); } set { U_TCFixOH = ToText(value); } }
        public decimal TCVarOH { get { return ToDecimal(U_TCVarOH); } set { U_TCVarOH = ToText(value); } }
        public decimal TCTotal { get { return ToDecimal(U_TCTotal); } set { U_TCTotal = ToText(value); } }

        private static decimal ToDecimal(string value)
        {
            // Empty or null text counts as 0; NumberStyles.Float also accepts an exponent such as
            // "1E-05", and any other text throws a FormatException.
            return string.IsNullOrEmpty(value) ? 0m : decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string ToText(decimal value)
        {
            // Invariant format keeps the decimal point a dot whatever the culture, so ToDecimal
            // can read back exactly what was written.
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    public partial interface IItemCosting
    {
        /// <summary>The key (Code) of the costing's cost category (@DORBEFEN_OCCT by its U_CostCode); empty when there is none.</summary>
        string DS_CostCategoryTableCode { get; }

        /// <summary>The routing of the item's bill of materials that its costs roll up with (U_IsRollUpDefault "Y"); empty when there is none.</summary>
        string DS_DefaultRoutingCode { get; }

        /// <summary>Updates the costs: each costing line takes its item cost anew from its cost type, as the
        /// item costing screen fills it when the type is picked (actual cost: the item's cost for FIFO, moving
        /// average and batch valued items outside cost category 000; price list: the item's price in the line's
        /// price list; manual: kept), is recalculated, and the rolled costs take the lines' new share.</summary>
        Result Refresh();

        /// <summary>The same update under the new costing.</summary>
        Result Refresh2();

        /// <summary>Puts the costing details' share into the used rolled costs of the warehouse.</summary>
        void RecalculateRolledCostsForWarehouse(string warehouse);
    }

    public partial interface IItemCostingRolledCostPrecision
    {
        /// <summary>Takes the costing details' share out of the current row: its at-this-level material and
        /// overheads go to zero and the at-this-level and total costs drop by as much.</summary>
        void Neutralize();
    }

    public partial class ItemCosting
    {
        public string DS_CostCategoryTableCode
        {
            // Looked up by the costing's category code on each read; none found gives an empty
            // string.
            get { return QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OCCT", "Code", "U_CostCode", U_CostCategoryCode) ?? string.Empty; }
        }

        public string DS_DefaultRoutingCode
        {
            get
            {
                // Takes the bill line flagged U_IsRollUpDefault "Y" in the item's bill; LoadToForm
                // shows it as the default routing.
                return QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_BOM11", "U_RtgCode",
                    new[] { "Code", "U_IsRollUpDefault" }, new object[] { DS_BomTableCode, "Y" }) ?? string.Empty;
            }
        }

        /// <summary>
        /// Renews the item cost of every line by its type, recalculates each line, then puts the
        /// new share into the rolled costs.
        /// </summary>
        public Result Refresh()
        {
            // Read once before the loop, since each read runs a query.
            string valuation = DS_ItemValuationMethod;
            bool perWarehouse = CostingTools.GetIsItemCostManagedPerWarehouse(Token);
            foreach (IItemCostingCostingDetails line in CostingDetails)
            {
                // Types other than these four keep their item cost and are only recalculated.
                switch (line.U_Type)
                {
                    case "AC":
                    case "AN":
                        // Actual cost is taken only for FIFO, moving average and batch valued
                        // items outside cost category "000"; a standard valued item keeps its item
                        // cost.
                        if ((valuation == "F" || valuation == "A" || valuation == "B") && U_CostCategoryCode != "000")
                        {
                            // With costs not kept per warehouse an empty warehouse is passed, not
                            // the line's "ALL".
                            line.U_ItemCost = CostingTools.GetCostingPrice(Token, U_ItemCode, perWarehouse ? line.U_WhsCode : "");
                        }
                        break;
                    case "PL":
                    case "PN":
                        // A price list line with no price list chosen keeps its item cost.
                        if (!string.IsNullOrEmpty(line.U_PriceList))
                        {
                            line.U_ItemCost = CylaLia.Core.DI.Tools.ItemUtils.GetPriceFormPriceList(Token, U_ItemCode, line.U_PriceList);
                        }
                        break;
                }
                // Runs for every line, used or not, whatever its type, so subtotals and totals
                // always follow the current item cost.
                line.Recalculate();
            }
            // Takes the old share out of every used row before the new one is added, so it is not
            // counted twice.
            NeutralizeRolledCosts();
            RecalculateRolledCosts();
            // Always returns a new result; errors from the steps above are not caught here.
            return new Result();
        }

        /// <summary>
        /// Runs exactly the same update as Refresh.
        /// </summary>
        public Result Refresh2()
        {
            return Refresh();
        }

        public void RecalculateRolledCostsForWarehouse(string warehouse)
        {
            // Adds the share into the used rows of the one warehouse without neutralizing them
            // first.
            RecalculateRolledCosts(new List<string> { warehouse });
        }
    }

    public partial class ItemCostingRolledCostPrecision
    {
        /// <summary>
        /// The reverse of RecalculateRolledCosts for one row, though it removes whatever
        /// at-this-level amount the row holds rather than a given line's share.
        /// </summary>
        public void Neutralize()
        {
            // Saved before zeroing, since the subtractions below need the old values.
            decimal material = ATLMaterial, fixOH = ATLFixOH, varOH = ATLVarOH;
            ATLMaterial = 0m;
            ATLFixOH = 0m;
            ATLVarOH = 0m;
            // For example, material 10, fixed overhead 2, variable overhead 1 and an at-this-level
            // total of 13 end at 0, and a total cost of 40 ends at 27; any resources part of the
            // total stays in.
            ATLTotal = ATLTotal - material - fixOH - varOH;
            TCMaterial = TCMaterial - material;
            TCFixOH = TCFixOH - fixOH;
            TCVarOH = TCVarOH - varOH;
            TCTotal = TCTotal - material - fixOH - varOH;
        }
    }
}
