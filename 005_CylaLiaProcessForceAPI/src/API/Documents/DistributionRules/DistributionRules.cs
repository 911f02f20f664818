using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.DistributionRules
{
    /// <summary>The company's use of cost accounting dimensions (ODIM).</summary>
    public static partial class DistributionRules
    {
        /// <summary>1 when the company has more than one active dimension, else 0.</summary>
        public static int UseMultiDimensions()
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "ODIM";
            qm.SetSimpleResultFields(new string[] { "DimCode" });
            qm.SetSimpleWhereFields(new string[] { "DimActive" });
            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, "Y"))
            {
                return rs.RecordCount > 1 ? 1 : 0;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.DistributionRules
{
    public static partial class DistributionRules
    {
        /// <summary>The values UseMultiDimensions gives.</summary>
        public enum MultiDimension
        {
            Disabled = 0,
            Enabled = 1,
        }
    }
}
