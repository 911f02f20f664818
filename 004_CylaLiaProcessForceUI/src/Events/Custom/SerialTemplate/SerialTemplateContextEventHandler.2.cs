/*
 * Saves the active form before either of two menu commands runs and, after the command completes,
 * focuses that form's CodeEdt field; the after-handler reads the mForm value set by the
 * before-handler.
 */
using CylaLia.ProcessForce.UI.Items.Production.SerialTemplateItem;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Items;
using CylaLia.Core.UI.Events.Config;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.UI.Menus;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Core.ContextMenuBuilders;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Other menu IDs leave mForm unchanged.
            if ((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282"))
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if ((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282"))
            {
                // Uses the form stored before the click, not the event's current form.
                FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
            }
        }
    }
}
