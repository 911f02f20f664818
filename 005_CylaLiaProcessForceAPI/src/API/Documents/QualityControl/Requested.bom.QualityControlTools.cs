using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>The key (Code) of the wordbook entry with the word code given.</summary>
        public static string GetWordTableCode(string token, string wordCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OWRD", "Code", "U_WordCode", wordCode);
        }
    }
}
