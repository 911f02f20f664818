/*
 * Before the context menu opens on the batch traceability pert form, removes the "whtThsCtx" entry
 * from the submenus of menu "1280" if it is there. The after-click hook does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_BTPert")]
    [Log]
    class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only this form type triggers the removal. Right-clicks reported with any other
                // formTypeEx pass through untouched.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    var form = eventInfo.CurrentForm;
                    var oCompatibleMenus = ConnectionHolder.Application.Menus.Item("1280");
                    // RemoveEx is called only after Exists confirms the entry. Once the entry is
                    // gone, later right-clicks skip the removal.
                    if (oCompatibleMenus.SubMenus.Exists("whtThsCtx"))
                    {
                        oCompatibleMenus.SubMenus.RemoveEx("whtThsCtx");
                    }
                }
            }
            catch
            {
                // The bare throw rethrows the original exception with its stack trace, so errors
                // propagate as they would without the try.
                throw;
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {

            }
            catch
            {
                throw;
            }
        }
    }
}
