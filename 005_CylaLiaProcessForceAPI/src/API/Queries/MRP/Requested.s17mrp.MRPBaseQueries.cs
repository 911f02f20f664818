using System;
using System.Globalization;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// The item's price for one unit of measure (by its code), as the order recommendation grid
        /// prices a row whose unit was changed: the unit price of the item (ITM9) in the first price
        /// list that has one; 0 when none has (the callers read a price of 0 or less as not found).
        /// </summary>
        public double GetUoMPrice(string token, string itemCode, string uomCode)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery(
                    "SELECT T0.\"Price\" FROM \"ITM9\" T0 INNER JOIN \"OUOM\" T1 ON T1.\"UomEntry\" = T0.\"UomEntry\" " +
                    "WHERE T0.\"ItemCode\" = @p0 AND T1.\"UomCode\" = @p1 ORDER BY T0.\"PriceList\"", itemCode, uomCode);
                if (rs.RecordCount == 0)
                    return 0;
                return Convert.ToDouble(rs.Fields.Item("Price").Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
