using System.Collections.Generic;
using CylaLia.ProcessForce.API.Queries.QualityControl;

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
                using (var rs = new QualityControlBaseQueries().GetReferenceCodes(token, GetItemDetailPropertyTableCode(token, propertyCode)))
                {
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
                return GetItemDetailPropertyTableCode(token, propertyCode);
            }
        }
    }
}
