/*
 * Refreshes the production menu through SapMenuInitializer after data is added or updated on forms
 * whose FormTypeEx is "153".
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("153")]
    internal class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact string comparison, so any other form type value makes this return false.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        /// <summary>
        /// Repeats the add path so that updates also refresh the production menu.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();

        }
    }
}
