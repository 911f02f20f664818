/*
 * Subclasses ApplicationItemEvent under an EnableEvent attribute and overrides five matrix hooks
 * (collapse before, link and load before and after) with empty bodies. None calls base, so these
 * hooks run no code.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{


    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each empty handler leaves the ref itemEvent unchanged.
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
