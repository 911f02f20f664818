/*
 * Item events for the form named in the EnableEvent attribute come here. Each matrix override
 * passes its form ID and event to the ApplicationItemEvent base unchanged, so the base class
 * decides the behaviour.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Enums;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.UDO;
using CylaLia.ProcessForce.Integration.CostAccounting;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute's string argument ties this handler to a form.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so any change the base makes to it reaches the caller.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }
    }
}
