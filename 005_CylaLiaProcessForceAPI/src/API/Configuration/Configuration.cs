using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Configuration
{
    /// <summary>
    /// The MRP series of the configuration record (@DORBEFEN_CONFIG), read when made and written back
    /// by UpdateConfiguration.
    /// </summary>
    public partial class Configuration
    {
        private readonly string token;

        public Configuration(string token)
        {
            this.token = token;
            Dictionary<string, object> values = ConfigurationRow.Read(token, "U_MrpMorSeries", "U_MrpPrOrdSeries");
            MrpManufacturingOrderSeries = ConfigurationRow.Number(values, "U_MrpMorSeries");
            MrpProductionOrderSeries = ConfigurationRow.Number(values, "U_MrpPrOrdSeries");
        }

        /// <summary>The series of the manufacturing orders MRP creates.</summary>
        public int MrpManufacturingOrderSeries { get; set; }

        /// <summary>The series of the production orders MRP creates.</summary>
        public int MrpProductionOrderSeries { get; set; }

        public void UpdateConfiguration()
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("UPDATE \"" + ConfigurationRow.Table + "\" SET \"U_MrpMorSeries\" = @p0, \"U_MrpPrOrdSeries\" = @p1",
                    MrpManufacturingOrderSeries, MrpProductionOrderSeries);
            }
            GeneralSettings.Refresh(token);
        }
    }
}

namespace CylaLia.ProcessForce.API.Configuration
{
    public partial class Configuration
    {
        /// <summary>
        /// The MRP dummy header item of the configuration record (U_MrpHrItemCode, set in the general
        /// settings); empty when none is set.
        /// </summary>
        public static string GetDumbItem(string token)
        {
            return ConfigurationRow.Text(ConfigurationRow.Read(token, "U_MrpHrItemCode"), "U_MrpHrItemCode");
        }
    }
}
