// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: work
// that the add-on does itself unless a job of the maker's application engine (the server that runs
// the add-on's background jobs) is enabled to do it. That engine is not here, so none of its jobs is
// enabled and the work runs in the add-on.
using System;

namespace CylaLia.Core.AppEngine.Jobs
{
    public static class AEJobManager
    {
        /// <summary>Runs the work unless the engine's job (of the application given) is enabled to do it.</summary>
        public static void ExecuteIfJobIsDisabled(string token, string applicationName, string jobName, Action action, bool flag)
        {
            action();
        }
    }
}
