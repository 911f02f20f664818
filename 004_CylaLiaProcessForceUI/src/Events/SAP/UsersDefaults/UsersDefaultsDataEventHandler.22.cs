/*
 * Refreshes the production menu through SapMenuInitializer after a record on form type 153 is
 * added or updated.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [CylaLia.Core.UI.Attributes.EnableEvent("153")]
    internal class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for form type 153, so the handler claims no other form's data
            // events.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Runs the same refresh as after an add, so the menu also reflects edits to existing
            // records.
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
