// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The folder where the add-on keeps its own files for this user (the dashboard configuration).
using System;
using System.IO;

namespace CylaLia.Core
{
    public static partial class CoreConfiguration
    {
        private static string pfApplicationSpecificDataPath;

        /// <summary>The add-on's data folder of the user (created when first asked for); the add-on may set another.</summary>
        public static string PFApplicationSpecificDataPath
        {
            get
            {
                if (pfApplicationSpecificDataPath == null)
                {
                    pfApplicationSpecificDataPath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ProcessForce");
                }
                Directory.CreateDirectory(pfApplicationSpecificDataPath);
                return pfApplicationSpecificDataPath;
            }
            set { pfApplicationSpecificDataPath = value; }
        }
    }
}
