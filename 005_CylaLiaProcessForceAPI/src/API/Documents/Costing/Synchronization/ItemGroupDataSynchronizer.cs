using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Costing.Synchronization
{
    /// <summary>
    /// Passes an item group's costing (default cost type, cost price list and price mode of OITB) on
    /// to the item details of its items that take their costing from the group.
    /// </summary>
    public partial class ItemGroupDataSynchronizer
    {
        private readonly string token;
        private readonly int groupCode;

        public ItemGroupDataSynchronizer(string token, int groupCode)
        {
            this.token = token;
            this.groupCode = groupCode;
        }

        /// <summary>False when the update fails.</summary>
        public bool Synchronize()
        {
            try
            {
                using (CTRecordset rs = QueryManager.CreateRecordset(token))
                {
                    rs.DoQuery(
                        "UPDATE \"@DORBEFEN_OIDT\" SET " +
                        "\"U_DfltCostType\" = (SELECT \"U_DfltCostType\" FROM \"OITB\" WHERE \"ItmsGrpCod\" = @p0), " +
                        "\"U_DfltCostPriceList\" = (SELECT \"U_DfltCostPriceList\" FROM \"OITB\" WHERE \"ItmsGrpCod\" = @p0), " +
                        "\"U_DfltPrMod\" = (SELECT \"U_DfltPrMod\" FROM \"OITB\" WHERE \"ItmsGrpCod\" = @p0) " +
                        "WHERE \"U_InhCstTpFromItmGrp\" = 'Y' " +
                        "AND \"U_ItemCode\" IN (SELECT \"ItemCode\" FROM \"OITM\" WHERE \"ItmsGrpCod\" = @p0)",
                        groupCode);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Costing.Synchronization
{
    public partial class ItemGroupDataSynchronizer
    {
        /// <summary>The costing of the item's group (OITM ItmsGrpCod), passed on as for the group itself.</summary>
        public ItemGroupDataSynchronizer(string token, string itemCode)
            : this(token, QueryManager.ExecuteSimpleQuery<int>(token, "OITM", "ItmsGrpCod", "ItemCode", itemCode))
        {
        }
    }
}
