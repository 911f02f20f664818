/*
 * Before a context menu opens on the "DORBEFEN_BTPert" form, removes the "whtThsCtx" entry from
 * the submenus of menu "1280". The after-click hook does nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    using CylaLia.Core;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_BTPert")]
    [LogAll]
    internal class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // The override is called with the form type, so this check limits the removal to
                // this form even though the class is also tied to it by attribute.
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    var kform = eventInfo.CurrentForm;
                    var path = ConnectionHolder.Application.Menus.Item("1280");
                    // Removal happens only when the entry is present, so repeated right-clicks
                    // after the first remove nothing.
                    if (path.SubMenus.Exists("whtThsCtx"))
                        path.SubMenus.RemoveEx("whtThsCtx");
                }
            }
            catch (System.Exception)
            {
                // Bare throw rethrows with the original stack trace kept.
                throw;
            }
        }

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
