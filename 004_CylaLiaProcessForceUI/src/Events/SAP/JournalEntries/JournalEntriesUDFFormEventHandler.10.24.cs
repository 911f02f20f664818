/*
 * Handles matrix item events for the form type named in the EnableEvent attribute by subclassing
 * ApplicationItemEvent. Every override here passes the event straight to the base implementation,
 * so its behaviour matches the base class.
 */
#region

using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Extensions;

#endregion

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so whatever the base call assigns to it is visible to the
        /// caller. Code placed after the base call in any of these overrides would see that updated
        /// value.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }


    }
}
