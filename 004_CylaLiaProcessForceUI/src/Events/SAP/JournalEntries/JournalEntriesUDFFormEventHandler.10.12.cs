/*
 * Registers an item-event handler for form "-392" whose matrix collapse, link and load callbacks,
 * before and after, are overridden with empty bodies, so none does any work and the base class
 * versions are not called.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.JournalEntries.ActivityPosting;
using CylaLia.ProcessForce.UI.Events.SAP.JournalEntries.ResourceBooking;
using CylaLia.ProcessForce.UI.Events.SAP.UDO;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The string ties this handler to that one form type; Log adds PostSharp logging around each
    /// method.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    [Log]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region Matrix
        /// <summary>
        /// The ref itemEvent is left unchanged here.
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

        #endregion
    }
}
