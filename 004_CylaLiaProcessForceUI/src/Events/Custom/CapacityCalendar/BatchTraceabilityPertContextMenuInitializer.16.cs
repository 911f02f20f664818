/*
 * Removes one entry from a shared application menu when a right-click starts on a form of type
 * DORBEFEN_BTPert. The after-click hook is empty, so the removal in the before-phase is this
 * handler's only effect.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database.QueryFactory;
using CylaLia.ProcessForce.UI.Events.Helpers.UserDefinedQuerySelectionEvents;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.Extensions;
using API = CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database;
using CylaLia.Core;
using CylaLia.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_BTPert")]

    class BatchTraceabilityPertContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form type is checked again here, so right-clicks on any other form leave the
            // submenu in place.
            if (formTypeEx == "DORBEFEN_BTPert")
            {
                var currentForm = eventInfo.CurrentForm;

                MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                // Exists is tested first, so RemoveEx runs only when the whtThsCtx entry is
                // actually present.
                if (menuItem.SubMenus.Exists("whtThsCtx"))
                    menuItem.SubMenus.RemoveEx("whtThsCtx");
            }
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }

    }
}
