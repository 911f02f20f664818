// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Settings the add-on gives the framework at start.
using CylaLia.Core.Translations;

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
