namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>The key (Code) of the inspector with the inspector code given (the multiple test results' inspector link).</summary>
        public static string GetInspectorTableCode(string token, string inspectorCode)
        {
            return global::CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OINS", "Code", "U_InsCode", inspectorCode);
        }
    }
}
