/*
 * Registers an item-event handler whose HandleEvent accepts only events from forms whose
 * FormTypeEx is exactly "DORBEFEN_ReasonGroups"; it overrides nothing else.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonGroups
{
    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_ReasonGroups")]
    internal class ReasonGroupsEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_ReasonGroups");
        }
    }
}
