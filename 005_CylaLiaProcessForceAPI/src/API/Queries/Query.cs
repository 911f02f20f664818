// The product's own queries (CylaLia.ProcessForce.API.Queries.Query), written from their callers in
// this repo; each returns the framework's record set with the columns its callers read.
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The documents whose journal entries cost accounting has not yet posted an additional
            /// entry for (no entry marked U_IsCA = Y refers to them in U_BaseJERef): the document's
            /// entry (PmntID) and object type (ObjCrtType), as the journal entry's CreatedBy and
            /// TransType give them. Entries that cost accounting posted itself are left out.
            /// </summary>
            public static CTRecordset GetAdtJeForCompicatedTypes(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT DISTINCT T0.\"CreatedBy\" AS \"PmntID\", T0.\"TransType\" AS \"ObjCrtType\" FROM \"OJDT\" T0 " +
                    "WHERE COALESCE(T0.\"U_IsCA\", @p1) <> @p0 AND T0.\"TransType\" <> @p2 AND NOT EXISTS (SELECT 1 FROM \"OJDT\" T1 " +
                    "WHERE T1.\"U_BaseJERef\" = CAST(T0.\"TransId\" AS VARCHAR(11)) AND T1.\"U_IsCA\" = @p0) " +
                    "ORDER BY 2, 1",
                    "Y", "N", "30");
                return rs;
            }
        }
    }
}
