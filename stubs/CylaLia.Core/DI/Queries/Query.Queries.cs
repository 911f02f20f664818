// Replacement of the maker's framework (CylaLia.Core), written from its callers (for the
// add-on's start: its menu initializer, 004 src/Events/Helpers/SapMenuInitializer.cs): whether the
// client's standard production is on for a user. The setting stands on three levels: the user
// (OUSR.U_StdProd), the user's defaults group (OUDG.U_StdProd), the company (@DORBEFEN_CONFIG.U_DfltProd);
// 'P' (the install's default) or no value on a level means "as the level above".
using CylaLia.Core.DI.Database;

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
