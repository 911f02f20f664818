using System;
using System.Collections.Generic;
using System.IO;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Costing.Data;
using CylaLia.ProcessForce.API.Costing.Performers;
using CylaLia.ProcessForce.API.Documents.Costing;

namespace CylaLia.ProcessForce.API.DynamicCosting.RollUp
{
    /// <summary>How a roll-up costs co-products: at their actual cost or at their own co-product cost.</summary>
    public enum CoproductCalculationType
    {
        ByActualCost,
        ByCoproductCost,
    }

    /// <summary>How a roll-up costs scrap: at its actual cost or at its own scrap cost.</summary>
    public enum ScrapCalculationType
    {
        ByActualCost,
        ByScrapCost,
    }

    /// <summary>
    /// The new costing's roll-up run (only on its data layer): the bills of materials of the allowed items are
    /// rolled up in each cost category by the roll-up performer's rule; its messages go to a log file.
    /// The co-product and scrap options and the costed bill of materials data change nothing in that rule.
    /// </summary>
    public partial class DynamicCostingDataManager : IDisposable
    {
        private readonly List<Action> runs = new List<Action>();
        private string logFile;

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
