/*
 * Moves focus to the CodeEdt edit text after menu commands 1281 or 1282, capturing the form before
 * the command and focusing it afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    class SerialTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || 
                menuEvent.MenuUID == "1282"
                )
            {
                // Kept so the after-click handler can reach the same form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || 
                menuEvent.MenuUID == "1282"
                )
            {
                // Relies on mForm having been set by the before-click handler.
                FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
            }
        }

    }
}
