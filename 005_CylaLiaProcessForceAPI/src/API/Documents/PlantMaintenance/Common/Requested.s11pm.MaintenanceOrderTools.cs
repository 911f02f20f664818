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
            string sql = "SELECT T0.\"Code\" FROM \"@DORBEFEN_OMIT\" T0 WHERE 1 = 1";
            if (!includeInactive)
                sql += " AND IFNULL(T0.\"U_Inactive\", 'N') <> 'Y'";
            if (!string.IsNullOrWhiteSpace(meterType))
                sql += " AND EXISTS (SELECT 1 FROM \"@DORBEFEN_MIT1\" T1 WHERE T1.\"Code\" = T0.\"Code\" AND T1.\"U_EMType\" = @emType)";
            return ReadCodes("", sql, new[] { "U_MIClass", "U_MICategory", "emType" }, new[] { miClass, miCategory, meterType }, false);
        }
    }
}
