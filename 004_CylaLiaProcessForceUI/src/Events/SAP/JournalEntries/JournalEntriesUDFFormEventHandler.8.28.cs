/*
 * Attaches an item-event handler to the identifier in its EnableEvent attribute and overrides five
 * callbacks with empty bodies. None calls the base method, so any base-class handling of these
 * key-down, lost-focus and matrix-collapse events is skipped.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Events.Base;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Configurations;
using CylaLia.ProcessForce.Models.Queries;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The handler leaves the by-ref itemEvent exactly as it arrived.
        /// </summary>
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
