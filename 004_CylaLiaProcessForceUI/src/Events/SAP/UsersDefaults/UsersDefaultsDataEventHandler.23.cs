/*
 * Rebuilds the production menu whenever a record is added or updated on forms of type "153". The
 * handler accepts only events from that form type, and both after-add and after-update callbacks
 * make the same menu call.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    [Log(AttributeTargetElements = MulticastTargets.Method, AttributeTargetMemberAttributes = MulticastAttributes.Public, AttributeReplace = true)]
    internal class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type is compared as the exact string "153", the same value given to
            // EnableEvent.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This repeats the after-add call, so the menu is refreshed after edits as well as
            // after new records.
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
