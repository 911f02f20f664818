/*
 * Refocuses the inspector code field when either of two menu commands runs on the inspector form:
 * the form is captured before the command and the field is focused after it.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    using Core.UI.Attributes;
    using Core.UI.Events;

    [EnableEvent("DORBEFEN_Inspector")]
    internal class InspectorContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The after-click handler reads this stored form, so it relies on this handler
                // having run for the same click.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
            }
        }
    }
}
