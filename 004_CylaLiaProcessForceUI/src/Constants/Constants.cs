namespace CylaLia.ProcessForce.UI.Constants
{
    /// <summary>The client's tables that the add-on's screens name as data sources.</summary>
    internal static class Tables
    {
        public const string OCRD = "OCRD";
    }

    /// <summary>The client's fields that the add-on's screens read from their data sources.</summary>
    internal static class Fields
    {
        public const string CardCode = "CardCode";
    }
}
