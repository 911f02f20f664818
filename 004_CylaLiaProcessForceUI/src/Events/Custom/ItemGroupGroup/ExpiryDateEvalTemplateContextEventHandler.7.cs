/*
 * For menu commands 1281 and 1282, the handler records the current form before the click runs,
 * then puts focus on that form's CodeEdt edit field afterwards.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is kept in mForm because the after-click handler reads it from there
                // instead of from its own event.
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
