// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Settings the add-on gives the framework at start.

using CylaLia.Core.Translations;
using System;
using System.IO;

namespace CylaLia.Core
{
    public static partial class CoreConfiguration
    {
        public static partial class Translations
        {
            /// <summary>Hands out the add-on's own translation file of a kind (the add-on owns the stream).</summary>
            public static TranslationStreamDelegate TranslationPathInvoker { get; set; }
        }

        /// <summary>The event log name and source under which the add-on's hosts register their errors.</summary>
        public static partial class ExceptaionHandler
        {
            public static string LogName { get; set; }

            public static string SourceName { get; set; }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The folder where the add-on keeps its own files for this user (the dashboard configuration).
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
