/*
 * Before a right-click on the batch traceability PERT form is handled, this removes the entry
 * keyed by BatchTraceabilityPertContextMenuEventHandler.ContextMenuUniqueString from the submenus
 * of application menu "1280". The after-click hook does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.BatchTraceability.Pert;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent(BatchTraceabilityPertForm.FormTypeEx)]
    internal class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == BatchTraceabilityPertForm.FormTypeEx)
            {
                var form = eventInfo.CurrentForm;
                var oMenu1 = ConnectionHolder.Application.Menus.Item("1280");

                // Exists is checked first, so RemoveEx runs only when the entry is present; a
                // right-click without it leaves the submenus unchanged.
                if (oMenu1.SubMenus.Exists(BatchTraceabilityPertContextMenuEventHandler.ContextMenuUniqueString))
                    oMenu1.SubMenus.RemoveEx(BatchTraceabilityPertContextMenuEventHandler.ContextMenuUniqueString);


            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
