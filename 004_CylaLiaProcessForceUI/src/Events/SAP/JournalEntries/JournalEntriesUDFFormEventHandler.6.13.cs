/*
 * Registers a handler for the form type given in its EnableEvent attribute and overrides five
 * form-level hooks of ApplicationItemEvent. Each override only forwards the form id and event to
 * the base implementation, so behaviour stays that of the base class. The attributes add debug
 * logging of each call with the form id and event, warning-level logging of exceptions, and
 * execution-time recording.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The same three logging attributes are repeated on every override below, and their
        /// placeholders name the method's parameters.
        /// </summary>
        [ExtremeLog("Form: {FormUID}. Event: {itemEvent}", LogLevel.Debug)]
        [ExtremeExceptionLog("Form: {FormUID}, Event: {itemEvent}", LogLevel.Warning)]
        [ExtremeExecutionTimeLog]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes to it reaches the caller.
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }

        [ExtremeLog("Form: {FormUID}. Event: {itemEvent}", LogLevel.Debug)]
        [ExtremeExceptionLog("Form: {FormUID}, Event: {itemEvent}", LogLevel.Warning)]
        [ExtremeExecutionTimeLog]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog("Form: {FormUID}. Event: {itemEvent}", LogLevel.Debug)]
        [ExtremeExceptionLog("Form: {FormUID}, Event: {itemEvent}", LogLevel.Warning)]
        [ExtremeExecutionTimeLog]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
        }

        [ExtremeLog("Form: {FormUID}. Event: {itemEvent}", LogLevel.Debug)]
        [ExtremeExceptionLog("Form: {FormUID}, Event: {itemEvent}", LogLevel.Warning)]
        [ExtremeExecutionTimeLog]
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog("Form: {FormUID}. Event: {itemEvent}", LogLevel.Debug)]
        [ExtremeExceptionLog("Form: {FormUID}, Event: {itemEvent}", LogLevel.Warning)]
        [ExtremeExecutionTimeLog]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the After variant of key-down is overridden here, so key-down Before keeps the
            // plain base behaviour without these logging attributes.
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }
    }
}
