/*
 * Handles item events for the form type named in the EnableEvent attribute. Its menu-click,
 * picker-click and print-after hooks are overridden with empty bodies, so none of them does any
 * work or calls the base implementation.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.Services.Interfaces;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.Application.Managers;
    using CylaLia.ProcessForce.Models;
    using CylaLia.ProcessForce.Models.Logger;

    /// <summary>
    ///     Class that handles Journal Entries UDF form events.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The body is empty and leaves itemEvent unchanged, so the caller gets the event back
        /// exactly as it passed it in.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The before-hooks are empty too, so they change nothing before the matching after-hooks
        /// run.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        { 
        }
    }
}
