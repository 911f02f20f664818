/*
 * Removes the "whtThsCtx" entry from the submenu of application menu "1280" just before a context
 * menu opens on a "DORBEFEN_BTPert" form. The work is done only in the before-right-click step.
 * The after step does nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using SAPbobsCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Messaging;
using CylaLia.ProcessForce.UI.Events.Custom.v1460;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_BTPert")]
    class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on any other form type leave the menu unchanged.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    var form = eventInfo.CurrentForm;

                    var dataItem = ((SAPbouiCOM.MenuItem)(ConnectionHolder.Application.Menus.Item("1280")));
                    // Checking Exists first means RemoveEx runs only when the entry is present,
                    // for example not again on a second right-click after it was already removed.
                    if (dataItem.SubMenus.Exists("whtThsCtx"))
                        dataItem.SubMenus.RemoveEx("whtThsCtx");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
               
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
