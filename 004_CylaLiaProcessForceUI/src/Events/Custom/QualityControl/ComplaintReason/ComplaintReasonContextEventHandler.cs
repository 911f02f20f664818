/*
 * Handles menu clicks for the menu IDs 1281 and 1282: the before-click handler stores the current
 * form, and the after-click handler uses that stored form to put focus on its CmpCodTbx edit
 * field.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_ComplaintRsn")]
    internal class ComplaintReasonContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is captured here so that OnMenuClickAfter can reach it later, so this
                // handler must run before that one.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved by OnMenuClickBefore, not the form in this event.
                FormTools.SetFocusOnEditTextItem(mForm, "CmpCodTbx");
            }
        }
    }
}
