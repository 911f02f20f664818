/*
 * Adds a separator and a menu entry, keyed by LicensePlateUpdateEventDisabler.UdoName, when the
 * item code or code column of the license plate form is right-clicked.
 */
using System;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    internal class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Base handling runs before any entries below are appended.
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);

            // Both the form type and the column must match; other forms and columns get no extra
            // entries.
            if (formTypeEx == LicensePlateFormBs.FormTypeEx && (eventInfo.ColumnUID == "U_ItemCode" || eventInfo.ColumnUID == "Code"))
            {
                var lpForm = LicensePlateObject.GetFormFromCache(eventInfo.FormUID);
                // The separator sets the new entry apart from items already in the menu.
                eventInfo.MenuItems.AddMenuSeparator();
                eventInfo.MenuItems.AddMenuItem(LicensePlateUpdateEventDisabler.UdoName, "Valid Business Object JSON");
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);
        }
        public static string LicensePlateFormUid { get; set; } = string.Empty;
    }
}
