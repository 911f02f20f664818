/*
 * Handles menu items "1281" and "1282" for the "DORBEFEN_Inspector" event: before the click it
 * keeps the current form in mForm, and after the click it puts focus on that form's "insCodTbx"
 * edit text, so the before handler must run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorContextEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (menuEvent.MenuUID)
            {
                case "1281":
                case "1282":
                    // Kept for OnMenuClickAfter, which reads mForm rather than the event's form.
                    mForm = menuEvent.CurrentForm;
                    break;
            }
        } //OnMenuClickBefore

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (menuEvent.MenuUID)
            {
                case "1281":
                case "1282":
                    FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
                    break;
            }
        }

    } //class
}
