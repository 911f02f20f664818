/*
 * Handles five "before" item events (print, print data, edit report, choose-from-list,
 * right-click) by passing each to the base class's handler unchanged. Any exception that call
 * throws is caught and handed to ProcessForceExceptionManager.Process. Every method follows this
 * same try/catch pattern.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's standard Log aspect is excluded here, and the ProcessForce-specific logging
    /// attribute below is applied instead.
    /// </summary>
    [Log(AttributeExclude = true)]
    [CylaLia.ProcessForce.PostSharp.LogAllMethodsProcessForce]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // itemEvent is passed by ref, so any change the base handler makes to it reaches
                // the caller. This holds even when the handler throws partway through.
                base.OnPrintBefore(FormUID,ref itemEvent);
            }
            catch (System.Exception ex)
            {
                ProcessForceExceptionManager.Process(ex);
            }
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnPrintDataBefore(FormUID, ref itemEvent);
            }
            catch (System.Exception ex)
            {
                ProcessForceExceptionManager.Process(ex);
            }
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnEditReportBefore(FormUID, ref itemEvent);
            }
            catch (System.Exception ex)
            {
                ProcessForceExceptionManager.Process(ex);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Same delegation as above, with no choose-from-list logic of its own.
                base.OnChooseFromListBefore(FormUID, ref itemEvent);
            }
            catch (System.Exception ex)
            {
                ProcessForceExceptionManager.Process(ex);
            }
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnRightClickBefore(FormUID, ref itemEvent);
            }
            catch (System.Exception ex)
            {
                // Catches every exception type, so right-click failures go through the same
                // handling as the other events.
                ProcessForceExceptionManager.Process(ex);
            }
        }
    }
}
