// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo (the
// manufacturing order screen's data handler, which leaves the status locks off for a user who may
// only read the screen's object).
using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Queries
{
    public static partial class Query
    {
        public static partial class Queries
        {
            /// <summary>
            /// Whether the user (by its signature, OUSR.USERID) has read-only permission (USR3 'R') under the
            /// permission ID given; a superuser never has.
            /// </summary>
            public static bool HasReadOnlyPerrmissionForForm(string token, int userSignature, string permissionId)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT COUNT(*) AS \"Cnt\" FROM \"OUSR\" U INNER JOIN \"USR3\" P ON P.\"UserLink\" = U.\"USERID\" " +
                        "WHERE U.\"USERID\" = @p0 AND P.\"PermId\" = @p1 AND P.\"Permission\" = 'R' AND COALESCE(U.\"SUPERUSER\", 'N') <> 'Y'",
                        userSignature, permissionId);
                    return Convert.ToInt32(rs.Fields.Item("Cnt").Value ?? 0) > 0;
                }
            }
        }
    }
}
