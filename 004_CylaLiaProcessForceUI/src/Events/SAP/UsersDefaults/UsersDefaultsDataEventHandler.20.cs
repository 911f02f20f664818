/*
 * Rebuilds the production menu after a record is added or updated on form type "153", which
 * HandleEvent checks; both after-save callbacks make the same SetProductionMenu call.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Codes;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]    
    internal class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches only form type "153", the same value given to the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
