/*
 * Refreshes the production menu through SapMenuInitializer whenever a record on form type "153" is
 * added or updated.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    internal class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches only form type "153", the same value given to EnableEvent.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public UsersDefaultsDataEventHandler()
        {
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Updates take the same menu refresh as adds.
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
