/*
 * Handles print, print-data and right-click item events for the form enabled by the EnableEvent
 * attribute, passing each one straight to the ApplicationItemEvent base with its form ID and event
 * unchanged.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The PostSharp Log aspect applies to methods declared in this class, so these pass-through
    /// overrides bring all five handlers under its logging.
    /// </summary>
    [Log("extreeme")]
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed on by ref, so any change the base makes to it reaches the caller.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent) => base.OnPrintBefore(FormUID, ref itemEvent);

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent) => base.OnPrintDataAfter(FormUID, ref itemEvent);

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent) => base.OnPrintDataBefore(FormUID, ref itemEvent);

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent) => base.OnRightClickAfter(FormUID, ref itemEvent);

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent) => base.OnRightClickBefore(FormUID, ref itemEvent);
    }
}
