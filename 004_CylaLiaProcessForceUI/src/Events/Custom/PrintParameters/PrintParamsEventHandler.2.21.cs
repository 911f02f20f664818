using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
#if DEBUG
    [Log(DebugLogLevel = LogLevel.Debug, WarningLogLevel = LogLevel.Debug, ErrorLogLevel = LogLevel.Fatal)]
#else
    [Log(DebugLogLevel = LogLevel.Debug, WarningLogLevel = LogLevel.Debug, ErrorLogLevel = LogLevel.Error)]
#endif
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
