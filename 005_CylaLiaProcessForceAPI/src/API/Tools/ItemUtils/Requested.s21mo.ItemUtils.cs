using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class Technology
        {
            /// <summary>Whether orders were made for the order given (their U_ParentMorDocEntry names it).</summary>
            public static bool ContainsChildMors(string company, int docEntry)
            {
                return QueryManager.ExecuteSimpleQuery<int>(company, "@DORBEFEN_OMOR", "DocEntry", "U_ParentMorDocEntry", docEntry) > 0;
            }
        }
    }
}
