/*
 * Restricts item events to forms of type "DORBEFEN_ReasonGroups", leaving every event hook to the
 * inherited base behaviour.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonGroups
{
    [EnableEvent("DORBEFEN_ReasonGroups")]
    class ReasonGroupsEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_ReasonGroups");
        }
    }
}
