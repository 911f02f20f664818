/*
 * Remembers the active form when menu 1281 or 1282 is clicked, then moves focus to its "CodeEdt"
 * edit text once the action finishes; the before handler must run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal class BatchTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored in the shared mForm field so the after handler can reach this form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved before the click rather than menuEvent's current form.
                FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
            }
        }
    }
}
