using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The item's batch creation settings, one row (U_BatchCreate, U_GenBatchPoint): the item details'
            /// own (@DORBEFEN_OIDT) unless they inherit from the item group (U_InheritFromItmGrp), the item
            /// group's (OITB) unless they inherit from the general settings (U_InheritFromGenSet), else the
            /// general settings' (@DORBEFEN_CONFIG), as 001 lays the three levels out.
            /// </summary>
            public static CTRecordset GetBatchGenerationSettingsForItem(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT " +
                    "CASE WHEN D.\"U_InheritFromItmGrp\" = 'N' THEN D.\"U_BatchCreate\" WHEN G.\"U_InheritFromGenSet\" = 'N' THEN G.\"U_BatchCreate\" " +
                    "ELSE (SELECT MIN(C.\"U_BatchCreate\") FROM \"@DORBEFEN_CONFIG\" C) END AS \"U_BatchCreate\", " +
                    "CASE WHEN D.\"U_InheritFromItmGrp\" = 'N' THEN D.\"U_GenBatchPoint\" WHEN G.\"U_InheritFromGenSet\" = 'N' THEN G.\"U_GenBatchPoint\" " +
                    "ELSE (SELECT MIN(C.\"U_GenBatchPoint\") FROM \"@DORBEFEN_CONFIG\" C) END AS \"U_GenBatchPoint\" " +
                    "FROM \"OITM\" I LEFT JOIN \"@DORBEFEN_OIDT\" D ON D.\"U_ItemCode\" = I.\"ItemCode\" " +
                    "LEFT JOIN \"OITB\" G ON G.\"ItmsGrpCod\" = I.\"ItmsGrpCod\" WHERE I.\"ItemCode\" = @p0", itemCode);
                return rs;
            }
        }
    }
}
