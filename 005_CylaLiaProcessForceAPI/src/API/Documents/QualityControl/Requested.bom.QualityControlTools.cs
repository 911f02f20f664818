namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>The key (Code) of the wordbook entry with the word code given.</summary>
        public static string GetWordTableCode(string token, string wordCode)
        {
            return global::CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetWordCode(token, wordCode);
        }
    }
}
