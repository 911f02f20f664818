using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    public static partial class MaintenanceOrderTools
    {
        /// <summary>What triggered a scheduled order (the valid values of the orders' U_PmSchTriggeredBy, as installed).</summary>
        public static Dictionary<string, string> GetTriggeredBy(string token = "")
        {
            return GetFieldValidValues(token, "@DORBEFEN_OMTR", "PmSchTriggeredBy");
        }
    }
}
