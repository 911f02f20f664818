/*
 * Reacts to data events on forms whose type matches MainMenuFormType, rebuilding the production
 * menu through SapMenuInitializer after a record is added or updated.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent(MainMenuFormType)]
    class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        private const string MainMenuFormType = "153";

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type is compared only when base handling returns true, so either failing
            // yields false.
            var bubbleEvent = base.HandleEvent(ref businessObjectInfo) && businessObjectInfo.FormTypeEx == MainMenuFormType;
            return bubbleEvent;
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same call as the add path, so both saves end identically.
            SapMenuInitializer.SetProductionMenu();
        }
    }
}
