using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The manufacturing order that the production order given (DocEntry) was made for (the
            /// production order's U_MnfOrdDocEntry): DocEntry, DocNum, U_ItemCode; no row when none.
            /// </summary>
            public static CTRecordset GetMORDataFromProductionOrder(string token, int productionOrderDocEntry)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T1.\"DocEntry\", T1.\"DocNum\", T1.\"U_ItemCode\" FROM \"OWOR\" T0 " +
                    "INNER JOIN \"@DORBEFEN_OMOR\" T1 ON T1.\"DocEntry\" = T0.\"U_MnfOrdDocEntry\" WHERE T0.\"DocEntry\" = @p0",
                    productionOrderDocEntry);
                return rs;
            }
        }
    }
}
