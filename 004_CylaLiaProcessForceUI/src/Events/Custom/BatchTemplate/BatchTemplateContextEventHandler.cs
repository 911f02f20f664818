/*
 * Moves input focus to the CodeEdt field after either of two menu commands runs. The before-click
 * handler stores the current form so the after-click handler can use it.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    using PostSharp.Patterns.Diagnostics;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;

    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal class BatchTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored because the after-click handler sets focus on this saved form rather than
                // reading it from its own event.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Must match the before-click test, or mForm could hold a form from an earlier,
            // unrelated click.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
            }
        }
    }
}
