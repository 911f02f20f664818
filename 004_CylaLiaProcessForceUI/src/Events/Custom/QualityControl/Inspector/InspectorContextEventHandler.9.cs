/*
 * Remembers the current form when menu item 1281 or 1282 is clicked on the inspector form, then
 * moves the input focus to the insCodTbx edit text on that form once the click has been handled.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    using CylaLia.ProcessForce.API.UI.Tools;

    /// <summary>
    /// Bound to the DORBEFEN_Inspector form type, so these menu handlers run only for that form.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Inspector")]
    class InspectorContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || (menuEvent.MenuUID == "1282"))
            {
                // The form is stored in mForm during the before event because the after handler
                // reads it from that field instead of from its own event argument.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || (menuEvent.MenuUID == "1282"))
            {
                FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
            }
        }
    }
}
