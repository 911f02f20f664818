/*
 * Removes the "whtThsCtx" entry from the submenus of application menu "1280" just before a
 * right-click on a "DORBEFEN_BTPert" form, so that the entry does not show in that form's context
 * menu. The after-click handler does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_BTPert")]
    class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // This check limits the removal to this form type, whichever form raised the
                // event.
                if(formTypeEx == "DORBEFEN_BTPert")
                {
                    var form = eventInfo.CurrentForm;
                    MenuItem customItem = ConnectionHolder.Application.Menus.Item("1280");
                    // Checking Exists first means that, when the entry is already gone, the
                    // right-click does nothing instead of calling RemoveEx on a missing id.
                    if (customItem.SubMenus.Exists("whtThsCtx"))
                    {
                        customItem.SubMenus.RemoveEx("whtThsCtx");
                    }
                }
            
            }
            catch (System.Exception)
            {

                // A bare throw passes the error on to the caller with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Left empty, so nothing runs after the context menu opens.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
           
            }
            catch (System.Exception)
            {

                throw;
            }
        }
    }


}
