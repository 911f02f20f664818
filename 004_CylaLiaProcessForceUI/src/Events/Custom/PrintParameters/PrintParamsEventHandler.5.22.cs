/*
 * Hooks five before-events (print, print data, edit report, choose from list, right click) and
 * passes each straight to the base handler, so the class adds only the logging set by its
 * attributes.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp logs each method's entry and exit at Debug level and exceptions at Warning level,
    /// with options from ExceptionLoggingConfiguration.
    /// </summary>
    [ExtremelyVerbose]
    [EntryLog(LogLevel.Debug)]
    [ExitLog(LogLevel.Debug)]
    [ExceptionLog(LogLevel.Warning, OptionsType = typeof(ExceptionLoggingConfiguration))]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnPrintBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed on by ref, so any change the base makes reaches the caller.
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        public override void OnPrintDataBefore(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        public override void OnEditReportBefore(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportBefore(FormUID, ref itemEvent);
        }

        public override void OnChooseFromListBefore(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }

        public override void OnRightClickBefore(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
