/*
 * Rebuilds the production menu once form-type "153" data has been added or updated, filtering
 * events by form type first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    internal class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive comparison: only the exact form type "153" is accepted.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) => SapMenuInitializer.SetProductionMenu();

        /// <summary>
        /// Updates and adds need the same refresh.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) => SapMenuInitializer.SetProductionMenu();
    }
}
