/*
 * Moves input focus after two specific menu commands: the before-click handler records the current
 * form for menus 1281 and 1282, and the after-click handler then focuses that form's CodeEdt
 * field.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    class SerialTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (menuEvent.MenuUID)
            {
                case "1281":
                case "1282":
                    // Saved here because the after-click handler reads mForm, and other menu IDs
                    // leave it unchanged.
                    mForm = menuEvent.CurrentForm;
                    break;
                default:
                    break;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (menuEvent.MenuUID)
            {
                case "1281":
                case "1282":
                    // Relies on the form captured in OnMenuClickBefore for the same menu.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                    break;
                default:
                    break;
            }
        }
    }
}
