/*
 * Overrides the key-down, lost-focus and matrix-collapse callbacks of an application item-event
 * handler, enabled through the identifier in its attribute, with empty bodies, so these events
 * return here without any action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Database.Managers;
using CylaLia.ProcessForce.Documents;
using CylaLia.ProcessForce.SDK.Documents;
using CylaLia.ProcessForce.UI.Forms.Common;
using SAPbouiCOM;
using FormActions = CylaLia.ProcessForce.UI.Events.SAP.Common.FormActions;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// This attribute value is the only link shown between this handler and the events it receives.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Each override below takes the event by reference, yet none reads or changes it.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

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
