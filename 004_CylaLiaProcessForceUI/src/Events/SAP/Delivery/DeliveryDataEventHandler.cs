/*
 * Filters data events for the delivery form: HandleEvent returns true only when the event's form
 * type is "140", false otherwise, and does no other work.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryDataEventHandler : ApplicationDataEvent
    {

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "140";
            }
            catch (Exception e)
            {

                throw;
            }
        }
    }
}
