/*
 * Binds a handler to events keyed "63" that overrides five after-event hooks of
 * ApplicationItemEvent, each with an empty body, so these events take no action here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides call the base method, so any handling the base class defines for
        /// these hooks is skipped.
        /// </summary>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
