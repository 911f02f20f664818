using CylaLia.Core.DI.Database;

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
