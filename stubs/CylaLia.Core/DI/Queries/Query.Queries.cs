// Replacement of the maker's framework (CylaLia.Core), written from its callers (for the
// add-on's start: its menu initializer, 004 src/Events/Helpers/SapMenuInitializer.cs): whether the
// client's standard production is on for a user. The setting stands on three levels: the user
// (OUSR.U_StdProd), the user's defaults group (OUDG.U_StdProd), the company (@DORBEFEN_CONFIG.U_DfltProd);
// 'P' (the install's default) or no value on a level means "as the level above".

using CylaLia.Core.DI.Database;
using System;

namespace CylaLia.Core.DI.Queries
{
    public static partial class Query
    {
        public static partial class Queries
        {
            public static bool IsStandardProductionEnabledSettingFromThreeLevels(int userSignature)
            {
                return IsStandardProductionEnabledSettingFromThreeLevels(string.Empty, userSignature);
            }

            public static bool IsStandardProductionEnabledSettingFromThreeLevels(string token, int userSignature)
            {
                string value = QueryManager.ExecuteSimpleQuery<string>(token, "OUSR", "U_StdProd", "USERID", userSignature);
                if (IsSet(value)) return value == "Y";
                string group = QueryManager.ExecuteSimpleQuery<string>(token, "OUSR", "DfltsGroup", "USERID", userSignature);
                if (!string.IsNullOrEmpty(group))
                {
                    value = QueryManager.ExecuteSimpleQuery<string>(token, "OUDG", "U_StdProd", "Code", group);
                    if (IsSet(value)) return value == "Y";
                }
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_CONFIG", "U_DfltProd", "Code", "1") == "Y";
            }

            private static bool IsSet(string value)
            {
                return !string.IsNullOrEmpty(value) && value != "P";
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo (the
// time recording screen's duplicate: the copy takes the next number of the source's series, a result
// of zero or less keeps the number it has).
namespace CylaLia.Core.DI.Queries
{
    public static partial class Query
    {
        public static partial class Queries
        {
            /// <summary>The next number of the object type's series (NNM1.NextNumber); 0 when there is no such series.</summary>
            public static int GetDefaultSeriesNextNumber(string token, int series, string objectCode)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT \"NextNumber\" FROM \"NNM1\" WHERE \"Series\" = @p0 AND \"ObjectCode\" = @p1", series, objectCode);
                    return rs.RecordCount == 0 ? 0 : Convert.ToInt32(rs.Fields.Item("NextNumber").Value ?? 0);
                }
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo (the
// manufacturing order screen's data handler, which leaves the status locks off for a user who may
// only read the screen's object).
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
