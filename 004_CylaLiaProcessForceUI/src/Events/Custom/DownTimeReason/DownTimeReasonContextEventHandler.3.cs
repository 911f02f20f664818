/*
 * Moves focus to CodBox on the downtime reason form after menu "1281" or "1282" is clicked. It
 * uses the form stored in mForm before the click.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;

    [EnableEvent("DORBEFEN_DTReasonCodes")]
    internal class DownTimeReasonContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored here because the after handler reads mForm, not the event's current form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(
                    mForm,
                    "CodBox");
            }
        }
    }
}
