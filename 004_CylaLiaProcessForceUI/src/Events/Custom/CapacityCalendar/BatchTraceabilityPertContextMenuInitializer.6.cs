/*
 * Before a right-click on a form whose type is "DORBEFEN_BTPert" is handled, the "whtThsCtx" entry
 * is removed from the submenus of menu "1280" if it is there. The after-click handler does
 * nothing.
 */
#region

using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_BTPert")]
    internal class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        #region PF Code

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // The form type is checked again here, so a right-click on any other form type
                // leaves the menu untouched.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    var form = eventInfo.CurrentForm;
                    var menu = ConnectionHolder.Application.Menus.Item("1280");

                    // Exists is checked first, so RemoveEx runs only when the entry is present.
                    if (menu.SubMenus.Exists("whtThsCtx"))
                        menu.SubMenus.RemoveEx("whtThsCtx");
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
    }
}
