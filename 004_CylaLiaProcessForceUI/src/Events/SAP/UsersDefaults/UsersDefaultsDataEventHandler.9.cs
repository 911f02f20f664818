/*
 * Reacts to data events from forms of type "153": after a record is added or updated there, the
 * production menu is set again through the shared menu helper.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    internal class UsersDefaultsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses exact string equality, so only events whose extended form type is "153" reach
            // the handlers below.
            var validate = businessObjectInfo.FormTypeEx == "153";

            return validate;
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Helpers.SapMenuInitializer.SetProductionMenu();
        }

        /// <summary>
        /// Updates need the same menu refresh as adds.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Helpers.SapMenuInitializer.SetProductionMenu();
        }
    }
}
