using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The codes of the item's warehouses (OITW) that are not drop-ship warehouses, by code.</summary>
        public static List<string> GetItemNonDropShipWarehouses(string token, string itemCode)
        {
            return CodesWithDescriptions(token, "SELECT T0.\"WhsCode\", T1.\"WhsName\" FROM \"OITW\" T0 INNER JOIN \"OWHS\" T1 ON T1.\"WhsCode\" = T0.\"WhsCode\" " +
                "WHERE T0.\"ItemCode\" = @p0 AND COALESCE(T1.\"DropShip\", 'N') <> @p1 ORDER BY T0.\"WhsCode\"", itemCode, "Y").Select(w => w.Code).ToList();
        }
    }
}
