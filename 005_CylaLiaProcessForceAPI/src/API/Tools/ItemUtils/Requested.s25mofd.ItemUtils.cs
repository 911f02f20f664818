using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.MRP;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>
        /// The code of the item's bill of materials that MRP uses: the bill of its revision marked default for
        /// MRP in the item details (the MRP query of that name); empty when there is none.
        /// </summary>
        public static string GetDefaultBOMForMrp(string token, string itemCode)
        {
            using (CTRecordset rs = new MRPBaseQueries().GetDefaultForMrpBillOfMaterialsCode(token, itemCode))
            {
                return rs.RecordCount == 0 ? string.Empty : Convert.ToString(rs.Fields.Item("BomCode").Value);
            }
        }
    }
}
