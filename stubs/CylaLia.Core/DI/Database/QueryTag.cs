// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the tags that name a query where it runs (handed where a query takes its connection token, so
// the query is told apart in the log); the connection does not depend on them.

namespace CylaLia.Core.DI.Database
{
    public static partial class QueryTag
    {
        /// <summary>The company's setting of the field that makes a serial number unique (OADM.SriUniqFld).</summary>
        public static class GetSriUniqFld
        {
            public static string Query
            {
                get { return nameof(GetSriUniqFld); }
            }
        }
    }
}
