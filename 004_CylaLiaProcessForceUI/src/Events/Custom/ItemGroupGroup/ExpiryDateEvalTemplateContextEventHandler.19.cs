/*
 * After menu commands "1281" or "1282" run on the form that the attribute enables, moves the
 * cursor into the "CodeEdt" edit text. The before-click handler stores the current form in the
 * inherited mForm, and the after-click handler focuses through that stored form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
            if ((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282"))
            {
                // Saved before the command runs, because the after-click step reads mForm, not the
                // event's form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            if ((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282"))
            {
                mForm.SetFocusOnEditTextItem("CodeEdt");
            }
        }
    }
}
