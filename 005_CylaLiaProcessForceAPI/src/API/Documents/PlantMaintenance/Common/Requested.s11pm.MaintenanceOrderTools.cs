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
    }
}
