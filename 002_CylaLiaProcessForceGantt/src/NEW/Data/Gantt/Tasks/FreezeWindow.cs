using System;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    /// <summary>The window a frozen task is pinned to.</summary>
    internal static class FreezeWindow
    {
        /// <summary>
        /// The finish a frozen task keeps: its finish, or, when it has none after its start yet,
        /// the end of its run.
        /// </summary>
        internal static DateTime GetFinishToPin(DateTime start, DateTime finish, Func<DateTime> runEnd)
        {
            return finish > start ? finish : runEnd();
        }
    }
}
