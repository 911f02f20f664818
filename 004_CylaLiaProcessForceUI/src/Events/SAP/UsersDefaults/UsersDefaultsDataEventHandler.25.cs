/*
 * Rebuilds the production menu after a record is added or updated on form type "153", by claiming
 * only that form's data events and calling SapMenuInitializer after each save.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsDataEventHandler :ApplicationDataEvent
	{
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The event is claimed only when the form type matches exactly, so data events from
            // other forms never reach the overrides below.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Updates get the same refresh as adds.
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
