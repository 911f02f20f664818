/*
 * Re-applies the production menu after data on form type "153" is saved: HandleEvent accepts only
 * that form type, and both after-save hooks call SapMenuInitializer.SetProductionMenu.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Extensibility;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsDataEventHandler: ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
          return businessObjectInfo.FormTypeEx == "153";
        }       

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
          SapMenuInitializer.SetProductionMenu();          
        }

        /// <summary>
        /// Updates take the same path as adds, so either kind of save ends with the same menu call.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
          SapMenuInitializer.SetProductionMenu();  
        }
    }
}
