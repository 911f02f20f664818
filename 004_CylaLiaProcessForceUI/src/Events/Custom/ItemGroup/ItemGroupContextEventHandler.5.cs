/*
 * For menu UIDs 1281 and 1282, remembers the current form before the click and afterwards sets
 * focus on that form's CodBox edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Relies on mForm having been set in OnMenuClickBefore for the same click, so that
                // handler must run first.
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
