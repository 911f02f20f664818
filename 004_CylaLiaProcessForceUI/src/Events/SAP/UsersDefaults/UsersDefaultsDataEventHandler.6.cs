/*
 * Refreshes the production menu after data on form type "153" is added or updated; HandleEvent
 * checks for that form type, and both after-hooks make the same menu call.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Globals;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact string match on FormTypeEx; any other form type returns false.
            var result = businessObjectInfo.FormTypeEx == "153";

            return result;
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The business object info is not read; the menu call is the same as after an add.
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
