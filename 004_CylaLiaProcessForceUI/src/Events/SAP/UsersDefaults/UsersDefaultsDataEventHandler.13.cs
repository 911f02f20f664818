/*
 * Rebuilds the production menu after a record is added or updated on forms of type "153", calling
 * the same menu initializer from both after-events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    [Log]
    internal class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Only forms whose FormTypeEx is "153" reach the handlers below; other forms are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "153";
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        /// <summary>
        /// Update repeats the add path, so the menu is refreshed either way.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
