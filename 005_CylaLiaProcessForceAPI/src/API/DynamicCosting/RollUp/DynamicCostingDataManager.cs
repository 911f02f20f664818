using CylaLia.Core.DI.Database;
using System;
using System.Collections.Generic;
using System.IO;
using CylaLia.ProcessForce.API.Costing.Data;
using CylaLia.ProcessForce.API.Costing.Performers;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;

namespace CylaLia.ProcessForce.API.DynamicCosting.RollUp
{
    /// <summary>
    /// The data manager of the dynamic (new) costing engine.
    /// </summary>
    public partial class DynamicCostingDataManager
    {
        /// <summary>
        /// Whether the new costing engine is enabled: the General Settings' "Enable New Costing Engine"
        /// (U_EnableNewCosting of the configuration row with Code "1" of @DORBEFEN_CONFIG) is "Y".
        /// </summary>
        public static bool IsDynamicCostingEnabled(string token = "")
        {
            object value = QueryManager.ExecuteSimpleQuery<object>(token, "@DORBEFEN_CONFIG", "U_EnableNewCosting", "Code", (object)"1");
            return value != null && value.ToString() == "Y";
        }
    }
}

namespace CylaLia.ProcessForce.API.DynamicCosting.RollUp
{
    /// <summary>
    /// The new costing's roll-up run (only on its data layer): the bills of materials of the allowed items are
    /// rolled up in each cost category by the roll-up performer's rule; its messages go to a log file.
    /// The co-product and scrap options and the costed bill of materials data change nothing in that rule.
    /// </summary>
    public partial class DynamicCostingDataManager : IDisposable
    {
        private readonly List<Action> runs = new List<Action>();
        private readonly string token, billOfMaterialsCode, costCategory;
        private string logFile;

        public DynamicCostingDataManager()
        {
        }

        /// <summary>A manager of one bill of materials in one cost category (its costs calculated by CalculateSingle);
        /// the components' stored costs are taken, with or without the whole structure.</summary>
        public DynamicCostingDataManager(string billOfMaterialsCode, string costCategory, bool wholeStructure)
            : this(string.Empty, billOfMaterialsCode, costCategory, wholeStructure)
        {
        }

        public DynamicCostingDataManager(string token, string billOfMaterialsCode, string costCategory, bool wholeStructure)
        {
            this.token = token;
            this.billOfMaterialsCode = billOfMaterialsCode;
            this.costCategory = costCategory;
        }

        /// <summary>The goods calculated, by GetItemKey of their item and revision.</summary>
        public Dictionary<string, Good> Goods { get; } = new Dictionary<string, Good>();

        public static string GetItemKey(string itemCode, string revisionCode)
        {
            return itemCode + "\u0001" + revisionCode;
        }

        /// <summary>
        /// Calculates the bill's item in the cost category made in batches of the size given: one rolled cost (the
        /// total costs per unit, by the roll-up performer's rule) on the bill's routing marked roll-up default.
        /// Co-products and scrap are not costed; with the finished good's batch size, or without, the components'
        /// stored costs are taken.
        /// </summary>
        public void CalculateSingle(CoproductCalculationType coproducts, ScrapCalculationType scrap, string category, decimal batchSize, bool onFinishedGoodBatchSize)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT T0.\"U_ItemCode\", T0.\"U_Revision\", COALESCE(T1.\"U_RtgCode\", '') AS \"U_RtgCode\" FROM \"@DORBEFEN_OBOM\" T0 " +
                "LEFT JOIN \"@DORBEFEN_BOM11\" T1 ON T1.\"Code\" = T0.\"Code\" AND T1.\"U_IsRollUpDefault\" = 'Y' WHERE T0.\"Code\" = @p0", billOfMaterialsCode);
            if (rs.RecordCount == 0)
            {
                return;
            }
            string itemCode = rs.Fields.Item("U_ItemCode").Value, revision = rs.Fields.Item("U_Revision").Value;
            double[] costs = new RollUpPerformer(token, new List<RollingUpBillOfMaterials>(), new List<string>(), category)
                .CalculateSingle(itemCode, revision, rs.Fields.Item("U_RtgCode").Value, string.Empty, (double)batchSize);
            string key = GetItemKey(itemCode, revision);
            if (!Goods.ContainsKey(key))
            {
                Goods[key] = new Good();
            }
            Goods[key].Costing[category] = new GoodCosting();
            Goods[key].Costing[category].Rolled.Add(new Rolled
            {
                TcMaterial = (decimal)costs[0], TcResources = (decimal)costs[1], TcFixedOverhead = (decimal)costs[2],
                TcVariableOverhead = (decimal)costs[3], TcTotal = (decimal)costs[4],
            });
        }

        public static bool IsItemCostManagedByWarehouse
        {
            get { return CostingTools.GetIsItemCostManagedPerWarehouse(); }
        }

        public DateTime StartDateTime { get; set; }

        public bool WriteMessagesToFile { get; set; }

        public bool SaveCostedBomData { get; set; }

        public bool UseFinalGoodBatchSize { get; set; }

        public bool UseOwnCoproductsCosts { get; set; }

        public bool UseOwnScrapCosts { get; set; }

        public void InitializeLogFile()
        {
            logFile = Path.Combine(Path.GetTempPath(), "CostRollUp_" + StartDateTime.ToString("yyyyMMdd_HHmmss") + ".log");
        }

        public void LogMessageToFile(string message)
        {
            if (WriteMessagesToFile && logFile != null)
            {
                File.AppendAllText(logFile, DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
            }
        }

        public bool Initialize(object progressBar)
        {
            runs.Clear();
            return true;
        }

        public void Calculate(object progressBar, CoproductCalculationType coproducts, ScrapCalculationType scrap, List<string> costCategories,
            List<string> warehouses, List<string> allowedItems, bool overrideStructure, bool useBatchSize, bool saveCostedBom)
        {
            var boms = new List<RollingUpBillOfMaterials>();
            foreach (string itemCode in allowedItems)
            {
                CTRecordset rs = QueryManager.CreateRecordset();
                rs.DoQuery("SELECT \"U_Revision\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0", itemCode);
                for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                {
                    boms.Add(new RollingUpBillOfMaterials(itemCode, rs.Fields.Item("U_Revision").Value));
                }
            }
            foreach (string costCategory in costCategories)
            {
                string category = costCategory;
                runs.Add(() =>
                {
                    var result = new RollUpPerformer(string.Empty, boms, new List<string>(), category).RollUp(warehouses, overrideStructure, useBatchSize, boms);
                    LogMessageToFile(result.Success ? "Cost category " + category + " rolled up." : result.ToString());
                });
            }
        }

        public void Save(object progressBar)
        {
            foreach (Action run in runs)
            {
                run();
            }
        }

        public void Dispose()
        {
            runs.Clear();
        }
    }
}
