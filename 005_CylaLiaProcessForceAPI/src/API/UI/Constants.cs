namespace CylaLia.ProcessForce.API.UI
{
    /// <summary>Tokens (connections) the screens' look-ups run on.</summary>
    public static class Constants
    {
        /// <summary>The look-up of a route (routing) opened from a screen: the add-on's own connection.</summary>
        public const string RouteQuery = "";
    }
}
