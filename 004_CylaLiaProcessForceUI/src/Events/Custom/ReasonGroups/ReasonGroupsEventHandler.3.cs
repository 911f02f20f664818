/*
 * Claims item events for reason-group forms: HandleEvent returns true only when FormTypeEx exactly
 * matches DORBEFEN_ReasonGroups, and no other behaviour is overridden here.
 */
using System;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReasonGroups
{
    [EnableEvent("DORBEFEN_ReasonGroups")]
    internal class ReasonGroupsEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx.Equals("DORBEFEN_ReasonGroups") || false;

            }
            catch (Exception exception)
            {
                throw;
            }
        }
    }
}
