/*
 * Subclasses ApplicationItemEvent and overrides its key-down, form-load and menu-highlight
 * callbacks with empty bodies, so these events return here without action.
 */
using BoEventTypes = CylaLia.Core.UI.Events.BoEventTypes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The alias above makes BoEventTypes here resolve to the CylaLia.Core.UI.Events type, which
    /// this attribute uses to enable the menu-highlight event.
    /// </summary>
    [EnableEvent(BoEventTypes.et_FORM_MENU_HILIGHT)]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
