/*
 * Reacts to menu IDs "1281" and "1282": before the click it saves the event's current form in
 * mForm, and after the click it moves focus to that form's "CodBox" edit text, so the
 * before-handler must run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Enums;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    class ItemTextContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Saved in the field because the after-click handler gets its form only from
                // mForm.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved on the matching before-click, not the after-event's own
                // form.
                global::CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
