/*
 * Attaches a handler to the form named by the EnableEvent attribute and overrides five matrix
 * item-event callbacks with empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so whatever ApplicationItemEvent does for
        /// these before and after events is replaced by nothing.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }        
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
