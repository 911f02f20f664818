using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Configuration
{
    /// <summary>
    /// General settings of the add-on kept from the configuration record: read on first use and
    /// again on Refresh (after the general settings are saved).
    /// </summary>
    public static class GeneralSettings
    {
        private static Dictionary<string, object> values;

        public static void Refresh(string token)
        {
            try
            {
                values = ConfigurationRow.Read(token, "U_DfltProd", "U_MrpCoProdItemCode", "U_MrpCoProdSeries", "U_MrpMorSeries");
            }
            catch (Exception ex)
            {
                throw new ConfigurationReadException("The general settings could not be read: " + ex.Message, ex);
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    Refresh(string.Empty);
                }
                return values;
            }
        }

        /// <summary>The client's production menus are shown when the default production setting is "Y".</summary>
        public static bool IsProductionMenuEnabled
        {
            get { return ConfigurationRow.Text(Values, "U_DfltProd") == "Y"; }
        }

        /// <summary>The item of the production orders MRP creates for coproducts.</summary>
        public static string MrpProductionOrderComponent
        {
            get { return ConfigurationRow.Text(Values, "U_MrpCoProdItemCode"); }
        }

        /// <summary>The series of the production orders MRP creates for coproducts.</summary>
        public static int MrpProductionOrderCoproductSeries
        {
            get { return ConfigurationRow.Number(Values, "U_MrpCoProdSeries"); }
        }

        /// <summary>The series of the manufacturing orders MRP creates.</summary>
        public static int MrpManufacturingOrderSeries
        {
            get { return ConfigurationRow.Number(Values, "U_MrpMorSeries"); }
        }
    }
}
