/*
 * Handles the after-phase item events of a print-parameters form by overriding five callbacks of
 * ApplicationItemEvent. Each override only forwards the form UID and the event, by reference, to
 * the base implementation, so behaviour matches the base class. Each override carries the same
 * pair of logging-option attributes.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Authorization;
using CylaLia.ProcessForce.UI.Extensions;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// One attribute logs entry and exit at Trace under a Debug level. The other sets
        /// failure-style exception handling, writing exceptions at Warning under an Error level.
        /// </summary>
        [LogAttributesOptions(LogLevel = LogLevel.Debug, WriteEnterLevel = LogLevel.Trace,WriteExitLevel = LogLevel.Trace )]
        [LogAttributesOptions(ExceptionHandling = ExceptionHandlingStrategy.Failure, WriteExceptionLevel = LogLevel.Warning, LogLevel = LogLevel.Error)]

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes to the event reaches
            // whoever raised it.
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        [LogAttributesOptions(LogLevel = LogLevel.Debug, WriteEnterLevel = LogLevel.Trace, WriteExitLevel = LogLevel.Trace)]
        [LogAttributesOptions(ExceptionHandling = ExceptionHandlingStrategy.Failure, WriteExceptionLevel = LogLevel.Warning, LogLevel = LogLevel.Error)]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
        }

        [LogAttributesOptions(LogLevel = LogLevel.Debug, WriteEnterLevel = LogLevel.Trace, WriteExitLevel = LogLevel.Trace)]
        [LogAttributesOptions(ExceptionHandling = ExceptionHandlingStrategy.Failure, WriteExceptionLevel = LogLevel.Warning, LogLevel = LogLevel.Error)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Validation adds no checks here beyond those of the base class.
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        [LogAttributesOptions(LogLevel = LogLevel.Debug, WriteEnterLevel = LogLevel.Trace, WriteExitLevel = LogLevel.Trace)]
        [LogAttributesOptions(ExceptionHandling = ExceptionHandlingStrategy.Failure, WriteExceptionLevel = LogLevel.Warning, LogLevel = LogLevel.Error)]
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }

        [LogAttributesOptions(LogLevel = LogLevel.Debug, WriteEnterLevel = LogLevel.Trace, WriteExitLevel = LogLevel.Trace)]
        [LogAttributesOptions(ExceptionHandling = ExceptionHandlingStrategy.Failure, WriteExceptionLevel = LogLevel.Warning, LogLevel = LogLevel.Error)]
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Data-source load events get only the base handling, like the other four overrides.
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }
    }
}
