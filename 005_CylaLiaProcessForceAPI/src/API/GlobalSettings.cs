using System;

namespace CylaLia.ProcessForce.API
{
    /// <summary>Settings of the running add-on.</summary>
    public static class GlobalSettings
    {
        /// <summary>The folder the add-on is installed in (its program's folder), where its UI files lie.</summary>
        public static string ApplicationInstallationDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'); }
        }
    }
}
