/*
 * Rebuilds the production menu through SapMenuInitializer after a record is added or updated on
 * form type 153, with HandleEvent acting as the filter on form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact string comparison, so any other FormTypeEx value yields false.
            return businessObjectInfo.FormTypeEx == "153";
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Updates rebuild the menu the same way adds do.
            SapMenuInitializer.SetProductionMenu();
        }

    }
}
