/*
 * Refreshes the production menu after data changes on form type "153". HandleEvent accepts an
 * event only when its FormTypeEx is "153", and both the add and the update handlers call
 * SapMenuInitializer.SetProductionMenu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


using CylaLia.ProcessForce.UI.Events.Helpers;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    [ExtreemeLog]
    [LogException]
    class UsersDefaultsDataEventHandler: ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Compares against the same form type given in the EnableEvent attribute, and any
            // other form type gives false.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public UsersDefaultsDataEventHandler()
        {
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        /// <summary>
        /// Repeats the add handler's call, so both adding and updating a record end with the menu
        /// set again.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
