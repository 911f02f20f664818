/*
 * Gantt debug session that passes its token and optional debug source to the base session and
 * prepares an empty package.
 */
namespace CylaLia.ProcessForce.Gantt.Diagnostics
{
    internal class GanttDebugSession : CylaLia.Core.Diagnostics.DebugSession
    {
        public GanttDebugSession(string token) : base(token)
        {
        }

        public GanttDebugSession(string token, string debugSource) : base(token, debugSource)
        {
        }

        protected override void PreparePackage()
        {
        }
    }
}
