namespace CylaLia.ProcessForce.UI.Constants
{
    /// <summary>
    /// The tokens the screens pass to the query manager for their look-ups; the connection holder
    /// hands out the company's one connection for each.
    /// </summary>
    internal static class QueryCategories
    {
        public const string Inspector = "";
    }
}
