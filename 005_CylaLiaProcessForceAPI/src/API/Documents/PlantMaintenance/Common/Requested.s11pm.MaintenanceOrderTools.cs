using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    public static partial class MaintenanceOrderTools
    {
        /// <summary>Codes of the maintainable items of the class and category given (the form the maintainable item screen's linked-item look-up calls).</summary>
        public static List<string> GetMaintainableItems(string classCodes, string categoryCodes)
        {
            return GetMaintainableItems("", false, classCodes, categoryCodes);
        }

        /// <summary>Codes of the maintainable items of the class, category and effective meter type given (each filter only when set); inactive items (U_Inactive Y) only when asked.</summary>
        public static List<string> GetMaintainableItems(bool includeInactive, string miClass, string miCategory, string meterType)
        {
            return GetMaintainableItems("", false, miClass, miCategory, meterType, "", includeInactive);
        }
    }
}
