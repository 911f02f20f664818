/*
 * Moves keyboard focus to the CodeEdt field after menu item 1281 or 1282 is used on this form. The
 * Before handler stores the form and the After handler reads it back, so setting focus depends on
 * that order.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;

    /// <summary>
    /// The handler only runs for forms of type "DORBEFEN_EvalTemplate", so mForm always refers to that
    /// screen.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Kept in the inherited mForm so the After handler can reach the same form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
            }
        }
    }
}
