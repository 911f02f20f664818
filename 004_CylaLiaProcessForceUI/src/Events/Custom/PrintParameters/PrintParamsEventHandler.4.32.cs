/*
 * Handles five form-level before-events (deactivate, close, resize, key down and menu highlight)
 * by passing each unchanged to the ApplicationItemEvent base, with a PostSharp logging aspect
 * wrapped around every call.
 */
using CylaLia.ProcessForce.API.Documents.Production;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Events.SO;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.UDF;
using CylaLia.ProcessForce.QueriesManager;
using CylaLia.ProcessForce.ExceptionHandling.Messages;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Resources;
using PostSharp;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Holds no state of its own, and the base behaviour is left intact.
    /// </summary>
    internal class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// The Log aspect records each call at debug level, and the three thresholds set how
        /// success, warning and error outcomes are logged.
        /// </summary>
        [Log(LoggingLevel.Debug, LogThreshold.Success, LogThreshold.Warning, LogThreshold.Error)]
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes to it reaches the caller.
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }

        [Log(LoggingLevel.Debug, LogThreshold.Success, LogThreshold.Warning, LogThreshold.Error)]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseBefore(FormUID, ref itemEvent);
        }

        [Log(LoggingLevel.Debug, LogThreshold.Success, LogThreshold.Warning, LogThreshold.Error)]
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeBefore(FormUID, ref itemEvent);
        }

         [Log(LoggingLevel.Debug, LogThreshold.Success, LogThreshold.Warning, LogThreshold.Error)]
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        [Log(LoggingLevel.Debug, LogThreshold.Success, LogThreshold.Warning, LogThreshold.Error)]
        public override void OnFormMenuHighLightBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The fully qualified PItemEvent is the same type the other overrides reach through
            // the using directive.
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }

    }
}
