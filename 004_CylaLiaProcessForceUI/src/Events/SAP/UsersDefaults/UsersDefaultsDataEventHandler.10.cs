/*
 * Refreshes the production menu through SapMenuInitializer after a record is added or updated on
 * forms whose extended type is "153".
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Attributes.Logging;
using CylaLia.ProcessForce.API;
using PostSharp.Aspects;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Aspects;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    [Log(AttributePriority = 2147483647 - 1)]    internal class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal string equality, so only an exact "153" match returns true.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)

        {
            // Runs only after the add has completed.
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same refresh as after an add, so an updated record also rebuilds the menu.
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
