using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class ItemDetails
        {
            /// <summary>The word codes an item property may take (its lines in DORBEFEN_IPR1).</summary>
            public static List<string> GetListOfWordCodesForProperty(string token, string propertyCode)
            {
                var result = new List<string>();
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT T1.\"U_WordCode\" FROM \"@DORBEFEN_OIPR\" T0 INNER JOIN \"@DORBEFEN_IPR1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"U_PrpCode\" = @p0 ORDER BY T1.\"LineId\"", propertyCode);
                    while (!rs.EoF)
                    {
                        result.Add(System.Convert.ToString(rs.Fields.Item(0).Value));
                        rs.MoveNext();
                    }
                }
                return result;
            }

            /// <summary>The key (Code) of the item property of the property code; null when there is none.</summary>
            public static string GetItemDetailPropertyCode(string token, string propertyCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OIPR", "Code", "U_PrpCode", propertyCode);
            }
        }
    }
}
