using System.IO;
using System.Xml.Serialization;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    /// <summary>The settings a costed bill of materials was calculated with when it was saved to the
    /// item costing (its static information).</summary>
    public partial class SavedCostedBomConfiguration
    {
        public string WarehouseCode { get; set; }
        public string RoutingCode { get; set; }
        public double Quantity { get; set; }
        public double BatchSize { get; set; }
        public double CostCategoryBatchSize { get; set; }
        public double Yield { get; set; }
        public bool WereRealRawMaterialsCostsUsed { get; set; }
        public bool WasFinalGoodRelatedBatchSizeUsed { get; set; }
        public bool WereOwnCoproductsCostsUsed { get; set; }
        public bool WereOwnScrapCostsUsed { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Costing.ItemCosting
{
    public partial class SavedCostedBomConfiguration
    {
        /// <summary>
        /// Reads the configuration saved with the item costing of the item, revision and cost category
        /// (its memo field U_SavedCostedBomConf, this class's properties as XML) into this object.
        /// False when there is no such item costing or nothing was saved with it.
        /// </summary>
        public bool LoadConfiguration(string token, string itemCode, string revisionCode, string costCategoryCode)
        {
            string saved = QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OITC", "U_SavedCostedBomConf",
                new[] { "U_ItemCode", "U_RevCode", "U_CostCategoryCode" }, new object[] { itemCode, revisionCode ?? string.Empty, costCategoryCode });
            if (string.IsNullOrEmpty(saved))
            {
                return false;
            }

            SavedCostedBomConfiguration read;
            using (var reader = new StringReader(saved))
            {
                read = (SavedCostedBomConfiguration)new XmlSerializer(typeof(SavedCostedBomConfiguration)).Deserialize(reader);
            }

            WarehouseCode = read.WarehouseCode;
            RoutingCode = read.RoutingCode;
            Quantity = read.Quantity;
            BatchSize = read.BatchSize;
            CostCategoryBatchSize = read.CostCategoryBatchSize;
            Yield = read.Yield;
            WereRealRawMaterialsCostsUsed = read.WereRealRawMaterialsCostsUsed;
            WasFinalGoodRelatedBatchSizeUsed = read.WasFinalGoodRelatedBatchSizeUsed;
            WereOwnCoproductsCostsUsed = read.WereOwnCoproductsCostsUsed;
            WereOwnScrapCostsUsed = read.WereOwnScrapCostsUsed;
            return true;
        }
    }
}
