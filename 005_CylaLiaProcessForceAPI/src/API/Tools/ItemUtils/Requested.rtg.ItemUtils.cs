using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class Technology
        {
            /// <summary>The issue method (U_IssueMthd) of the resource with the resource code given.</summary>
            public static string GetIssueMethod(string token, string rscCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORSC", "U_IssueMthd", "U_RscCode", rscCode);
            }
        }
    }
}
