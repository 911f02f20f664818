using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;

namespace CylaLia.ProcessForce.API.Documents._Costing_.Synchronization
{
    /// <summary>Keeps the item costing in step with the company's own costs.</summary>
    public static class ItemCostingUpdater
    {
        /// <summary>The company's cost category: the costs the company itself keeps.</summary>
        private const string CompanyCostCategory = "000";

        /// <summary>
        /// After an inventory revaluation: the new price of each revalued item valued at standard cost
        /// becomes its item cost in the item costing of the cost category (the company's when none is
        /// given), for every revision of the item, in the line's warehouse (in every line when item
        /// costs are not kept per warehouse). A costing that cannot be saved is reported in the result.
        /// </summary>
        public static Result UpdateStandardPriceInItemCostingAfterInventoryRevaluation(string token, int docEntry, string costCategory = "")
        {
            var result = new Result();
            string category = string.IsNullOrEmpty(costCategory) ? CompanyCostCategory : costCategory;
            bool perWarehouse = CostingTools.GetIsItemCostManagedPerWarehouse(token);

            var lines = new List<Tuple<string, string, double>>();
            using (var recordset = new CTRecordset(token))
            {
                recordset.DoQuery("SELECT T0.\"ItemCode\", T0.\"WhsCode\", T0.\"Price\" FROM \"MRV1\" T0 INNER JOIN \"OITM\" T1 ON T1.\"ItemCode\" = T0.\"ItemCode\" " +
                    "WHERE T0.\"DocEntry\" = @p0 AND T1.\"EvalSystem\" = 'S' ORDER BY T0.\"LineNum\"", docEntry);
                while (!recordset.EoF)
                {
                    lines.Add(Tuple.Create(Convert.ToString(recordset.Fields.Item("ItemCode").Value), Convert.ToString(recordset.Fields.Item("WhsCode").Value),
                        Convert.ToDouble(recordset.Fields.Item("Price").Value)));
                    recordset.MoveNext();
                }
            }

            foreach (var line in lines)
            {
                foreach (string revision in CostingTools.GetItemRevisions(token, line.Item1))
                {
                    IItemCosting itemCosting = UdoFactoryClass.CreateDocument(token, ObjectTypes.ItemCosting);
                    if (!itemCosting.Get(line.Item1, revision, category))
                    {
                        continue;
                    }
                    itemCosting.Revaluate(line.Item3, perWarehouse ? line.Item2 : null);
                    if (itemCosting.Update() != 0)
                    {
                        result.Register(string.Format("{0} ({1}, {2}): {3}", line.Item1, revision, category, itemCosting.ErrorDescription));
                    }
                }
            }
            return result;
        }
    }
}
