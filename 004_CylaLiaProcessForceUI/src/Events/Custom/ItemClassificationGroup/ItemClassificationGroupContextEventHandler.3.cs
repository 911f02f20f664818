/*
 * On the classification group form, menu 1281 or 1282 moves focus to the "oprCodBox" edit field
 * once the menu has run. The form is remembered in mForm before the menu runs and used again
 * afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID=="1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Relies on mForm having been set by the before event for the same menu.
                FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
            }
        }
    }
}
