/*
 * Before the context menu opens on the "DORBEFEN_ORPert" form, finds menu "1280" in the connected
 * application and removes its "whtThsCtx" submenu if present.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.Logging;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_ORPert")]
    class OperationRelationPertFormContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on any other form type return here, so the submenu is removed only
                // for this form.
                if (formTypeEx != "DORBEFEN_ORPert") return;
                var form = eventInfo.CurrentForm;
                var i = Connection.ConnectionHolder.Application.Menus.Item("1280");
                // Checking Exists first means nothing is removed when the entry is already absent,
                // such as on a second right-click.
                if(i.SubMenus.Exists("whtThsCtx"))
                    i.SubMenus.RemoveEx("whtThsCtx");
            }
            catch(Exception)
            {
                throw;

            }
        }
        /// <summary>
        /// Nothing is done after the menu opens.
        /// </summary>
        [Log]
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
