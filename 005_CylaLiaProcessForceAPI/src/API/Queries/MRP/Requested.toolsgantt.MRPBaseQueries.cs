using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    /// <summary>
    /// Queries of the MRP order recommendation tools on the company's units of measure, special
    /// prices and document series.
    /// </summary>
    public partial class MRPBaseQueries
    {
        private const string ItemUnitsSelect =
            "SELECT T0.\"UgpEntry\" AS \"GroupId\", T1.\"UomEntry\" AS \"Entry\", T1.\"UomCode\" AS \"Code\", T1.\"UomName\" AS \"Name\", " +
            "T0.\"AltQty\" AS \"Quantity\", T0.\"BaseQty\" AS \"BaseUnitQuantity\", " +
            "CASE WHEN T2.\"BaseUom\" = T0.\"UomEntry\" THEN 'Y' ELSE 'N' END AS \"IsDefault\" " +
            "FROM \"UGP1\" T0 INNER JOIN \"OUOM\" T1 ON T1.\"UomEntry\" = T0.\"UomEntry\" " +
            "INNER JOIN \"OUGP\" T2 ON T2.\"UgpEntry\" = T0.\"UgpEntry\" ";

        /// <summary>
        /// The units of a unit of measure group, one row each: Entry, Code, Name, Quantity (of the
        /// unit), BaseUnitQuantity (of the base unit it stands for), IsDefault ("Y" for the group's
        /// base unit).
        /// </summary>
        public CTRecordset GetItemUnits(string token, int groupId)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(ItemUnitsSelect + "WHERE T0.\"UgpEntry\" = @p0 ORDER BY T0.\"LineNum\", T0.\"UomEntry\"", groupId);
            return rs;
        }

        /// <summary>The units of every unit of measure group, as GetItemUnits gives them, with their GroupId.</summary>
        public CTRecordset GetItemUnitsForAllItems(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(ItemUnitsSelect + "ORDER BY T0.\"UgpEntry\", T0.\"LineNum\", T0.\"UomEntry\"");
            return rs;
        }

        /// <summary>The special price of the item for the vendor: Price (after discount), Discount (percent), Currency; no row when there is none.</summary>
        public CTRecordset GetSpecialPriceForMrpVendor(string token, string itemCode, string vendorCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"Price\", \"Discount\", \"Currency\" FROM \"OSPP\" WHERE \"ItemCode\" = @p0 AND \"CardCode\" = @p1", itemCode, vendorCode);
            return rs;
        }

        /// <summary>
        /// The unlocked document series of the objects whose series groups the user may use, one row
        /// each: ObjectCode, Series, SeriesName.
        /// </summary>
        public CTRecordset GetUserSeries(string token, List<string> objectCodes, List<int> seriesGroups)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            var values = new List<object>();
            values.AddRange(objectCodes ?? new List<string>());
            string objects = values.Count == 0 ? "NULL" : string.Join(", ", values.Select((p, i) => "@p" + i));
            var groups = (seriesGroups ?? new List<int>()).Select(p => (object)p.ToString()).ToList();
            string groupList = groups.Count == 0 ? "NULL" : string.Join(", ", groups.Select((p, i) => "@p" + (values.Count + i)));
            values.AddRange(groups);
            rs.DoQuery("SELECT \"ObjectCode\", \"Series\", \"SeriesName\" FROM \"NNM1\" WHERE \"ObjectCode\" IN (" + objects + ") " +
                "AND \"GroupCode\" IN (" + groupList + ") AND COALESCE(\"Locked\", 'N') = 'N' ORDER BY \"ObjectCode\", \"Series\"", values.ToArray());
            return rs;
        }
    }
}
