// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Requested by the Gantt part (002): the event log name and source under which the diagram and
// Gantt hosts register their errors; the hosts set them when they start.
namespace CylaLia.Core
{
    public static partial class CoreConfiguration
    {
        public static partial class ExceptaionHandler
        {
            public static string LogName { get; set; }

            public static string SourceName { get; set; }
        }
    }
}
