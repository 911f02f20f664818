using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The item groups (OITB): group number as the code, group name as the description.</summary>
        public static List<CodeDescriptionContainer> GetItemGroups(string token)
        {
            var result = new List<CodeDescriptionContainer>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T0.\"ItmsGrpCod\", T0.\"ItmsGrpNam\" FROM \"OITB\" T0 ORDER BY T0.\"ItmsGrpNam\"");
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(new CodeDescriptionContainer(System.Convert.ToString(rs.Fields.Item("ItmsGrpCod").Value), rs.Fields.Item("ItmsGrpNam").Value));
                    rs.MoveNext();
                }
            }
            return result;
        }

        /// <summary>The warehouses that are not drop-ship warehouses (OWHS): code and name.</summary>
        public static List<CodeDescriptionContainer> GetNonDropShipWarehouses(string token)
        {
            var result = new List<CodeDescriptionContainer>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T0.\"WhsCode\", T0.\"WhsName\" FROM \"OWHS\" T0 WHERE COALESCE(T0.\"DropShip\", @p0) <> @p1 ORDER BY T0.\"WhsCode\"", "N", "Y");
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(new CodeDescriptionContainer(rs.Fields.Item("WhsCode").Value, rs.Fields.Item("WhsName").Value));
                    rs.MoveNext();
                }
            }
            return result;
        }
    }
}
