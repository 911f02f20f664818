namespace CylaLia.ProcessForce.API
{
    /// <summary>
    /// The versions this build of the add-on carries: the database level it requires (the level of
    /// its newest install action) and its own version.
    /// </summary>
    public static class ProcessForceVersionSettings
    {
        public static class DatabaseSetup
        {
            public const double DatabaseVersion = 4.444;

            public static readonly string AddonVersion = DatabaseVersion.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
