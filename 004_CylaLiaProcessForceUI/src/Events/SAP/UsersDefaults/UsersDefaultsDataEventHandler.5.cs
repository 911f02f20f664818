/*
 * Watches add and update data events on forms whose FormTypeEx is "153", and after either one
 * calls SapMenuInitializer.SetProductionMenu again.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Extensions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    internal class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        [Log("extreeme")]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so any other form type, or a null
            // FormTypeEx, returns false.
            return businessObjectInfo.FormTypeEx == "153";
        }

        [Log("extreeme")]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        [Log("extreeme")]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Updates make the same call as adds.
            SapMenuInitializer.SetProductionMenu();
        }

    }
}
