using System;
using System.Collections.Generic;
using System.Data.Common;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Costing.Data;
using CylaLia.ProcessForce.API.Costing.New.Export;
using CylaLia.ProcessForce.API.Costing.Performers;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;

namespace CylaLia.ProcessForce.API.Costing.New
{
    /// <summary>What a new costing roll-up costs: the items and revision, cost categories and warehouses, and its options.</summary>
    public class RollUpParameters
    {
        public List<string> CostCategories { get; set; }
        public List<string> Warehouses { get; set; }
        public bool OverStructure { get; set; }
        public string ItemCodeFrom { get; set; }
        public string ItemCodeTo { get; set; }
        public string Revision { get; set; }
        public bool UseCoproductOwnCost { get; set; }
        public bool UseScrapOwnCost { get; set; }
        public bool UseFGBatchSize { get; set; }
        /// <summary>The item costing the exports write into (the caller updates it after the run).</summary>
        public IItemCosting ItemCostingUdo { get; set; }
    }

    /// <summary>What a roll-up hands its results to after it has run.</summary>
    public interface IRollUpExporter
    {
        void Export(string token, RollUpParameters parameters);
    }

    /// <summary>
    /// The new costing's cost roll-up, run only on its data layer (whose connection the licence server hands
    /// out): the items of the range with the revision given are rolled up in each cost category as the roll-up
    /// performer does (the structure overridden with OverStructure, a batch of the optimal costing batch size
    /// with UseFGBatchSize), then each export added runs.
    /// </summary>
    public class RollUpManager
    {
        private readonly string token;
        private readonly List<IRollUpExporter> exporters = new List<IRollUpExporter>();
        private RollUpParameters parameters;

        public RollUpManager(string token)
        {
            this.token = token;
        }

        public void Configure(RollUpParameters parameters)
        {
            this.parameters = parameters;
        }

        public void WithExport<T>() where T : IRollUpExporter, new()
        {
            exporters.Add(new T());
        }

        public void Run()
        {
            using (DbConnection connection = DataLayer.GetConnection(token))
            {
                if (connection == null)
                {
                    throw new InvalidOperationException("The new costing's data layer is not initialized: the licence server gave no connection.");
                }
            }
            var items = new List<RollingUpBillOfMaterials>();
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT \"U_ItemCode\", \"U_Revision\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" >= @p0 AND \"U_ItemCode\" <= @p1 AND \"U_Revision\" = @p2 ORDER BY \"U_ItemCode\"",
                    parameters.ItemCodeFrom, parameters.ItemCodeTo, parameters.Revision);
                for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                {
                    items.Add(new RollingUpBillOfMaterials(Convert.ToString(rs.Fields.Item(0).Value), Convert.ToString(rs.Fields.Item(1).Value)));
                }
            }
            foreach (string costCategory in parameters.CostCategories)
            {
                Result result = new RollUpPerformer(token, items, new List<string>(), costCategory).RollUp(parameters.Warehouses, parameters.OverStructure, parameters.UseFGBatchSize, items);
                if (!result.Success)
                {
                    throw new InvalidOperationException(result.ToString());
                }
            }
            exporters.ForEach(exporter => exporter.Export(token, parameters));
        }
    }
}
