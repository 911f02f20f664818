/*
 * Subscribes this class to item events for one message type and overrides five of its base class's
 * form callbacks: data update and deactivate, each before and after, plus key down after. None of
 * the overrides runs code of its own; each carries only the debug-level logging attribute.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.SAP.OutboundDocuments;
using CylaLia.ProcessForce.UI.Services.UdfService;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Binds this handler to events whose message type matches the string given here.
    /// </summary>
    [EnableEvent(mtype: "-392")]

    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so code added to any of these bodies could replace the event
        /// object the caller sees.
        /// </summary>
        [LogMethod(LogLevel.Debug, "FormUID", "itemEvent")]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogMethod(LogLevel.Debug, "FormUID", "itemEvent")]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogMethod(LogLevel.Debug, "FormUID", "itemEvent")]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogMethod(LogLevel.Debug, "FormUID", "itemEvent")]
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogMethod(LogLevel.Debug, "FormUID", "itemEvent")]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
