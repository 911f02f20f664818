/*
 * Records the form on which either of two context-menu items is clicked, then after the click
 * moves focus to that form's insCodTbx edit text.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Captured before the click so the after handler focuses this same form.
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form stored by the before handler for the same menu IDs.
                FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
            }
        }
    }
}
