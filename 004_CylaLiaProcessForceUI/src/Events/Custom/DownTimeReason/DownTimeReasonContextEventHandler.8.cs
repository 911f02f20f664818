/*
 * Manages focus on reason-code forms. Before menu 1281 or 1282 runs, it saves the current form in
 * mForm. After either menu, it puts focus on that form's CodBox edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    internal class DownTimeReasonContextEventHandler : ApplicationContextMenuEvent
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
            // Focus goes to the form saved before the click, not the after-event's CurrentForm.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
