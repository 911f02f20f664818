/*
 * Handles right-clicks on forms of type DORBEFEN_BTPert: before the context menu opens, it removes
 * the whtThsCtx entry from the submenus of application menu 1280 if that entry exists. The
 * after-click handler does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Menu.Base;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.Database.DBObjects.Views;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent(FormUid: "DORBEFEN_BTPert")]
    class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only right-clicks reported for this form type reach the removal; other form
                // types keep the entry.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    var form = eventInfo.CurrentForm;
                    MenuItem subMenu1 = ConnectionHolder.Application.Menus.Item("1280");
                    // The Exists check stops RemoveEx from running on an entry that is already
                    // gone, such as on a second right-click.
                    if (subMenu1.SubMenus.Exists("whtThsCtx"))
                    {
                        subMenu1.SubMenus.RemoveEx("whtThsCtx");
                    }
                }
            }
            catch (Exception e) { throw; }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
               
            }
            catch (Exception e) { throw; }
        }
    }
}
