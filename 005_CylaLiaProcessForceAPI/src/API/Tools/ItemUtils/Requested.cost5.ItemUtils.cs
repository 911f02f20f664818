using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The company's price lists (OPLN): each list's number with its name, by number.</summary>
        public static List<CodeDescriptionContainer> GetPriceLists(string token)
        {
            return CodesWithDescriptions(token, "SELECT \"ListNum\", \"ListName\" FROM \"OPLN\" ORDER BY \"ListNum\"");
        }

        /// <summary>The item groups (OITB): each group's number with its name, by number.</summary>
        public static List<CodeDescriptionContainer> GetItemGroups(string token)
        {
            return CodesWithDescriptions(token, "SELECT \"ItmsGrpCod\", \"ItmsGrpNam\" FROM \"OITB\" ORDER BY \"ItmsGrpCod\"");
        }

        /// <summary>The warehouses that are not drop-ship warehouses (OWHS): each code with its name, by code.</summary>
        public static List<CodeDescriptionContainer> GetNonDropShipWarehouses(string token)
        {
            return CodesWithDescriptions(token, "SELECT \"WhsCode\", \"WhsName\" FROM \"OWHS\" WHERE COALESCE(\"DropShip\", 'N') <> @p0 ORDER BY \"WhsCode\"", "Y");
        }

        /// <summary>The first column of each row as the code, the second as its description.</summary>
        private static List<CodeDescriptionContainer> CodesWithDescriptions(string token, string query, params object[] values)
        {
            var result = new List<CodeDescriptionContainer>();
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery(query, values);
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(new CodeDescriptionContainer(rs.Fields.Item(0).Value.ToString(), rs.Fields.Item(1).Value.ToString()));
                    rs.MoveNext();
                }
            }
            return result;
        }
    }
}
