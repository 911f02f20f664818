/*
 * Takes part in item-event handling only for the reason-groups form type. It accepts item events
 * whose FormTypeEx matches that type and adds no item-specific behaviour of its own.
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
            try
            {
                return itemEvent.FormTypeEx.Equals("DORBEFEN_ReasonGroups");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
