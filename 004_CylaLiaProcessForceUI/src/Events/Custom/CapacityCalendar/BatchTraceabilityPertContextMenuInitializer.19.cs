/*
 * Removes the "whtThsCtx" entry from the submenus of application menu "1280" just before a
 * right-click menu opens on a "DORBEFEN_BTPert" form. The after-click hook does nothing.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.Configuration;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_BTPert")]
    internal class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only right-clicks on this form type change the menu. Any other formTypeEx passes
                // through untouched.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    var form = eventInfo.CurrentForm;
                    var pbutton = ConnectionHolder.Application.Menus.Item("1280").SubMenus;

                    // RemoveEx runs only when the entry is present, so a later right-click after
                    // the entry is gone skips removal.
                    if (pbutton.Exists("whtThsCtx"))
                    {
                        pbutton.RemoveEx("whtThsCtx");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }
}
