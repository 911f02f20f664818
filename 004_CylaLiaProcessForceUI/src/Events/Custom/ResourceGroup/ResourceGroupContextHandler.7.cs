/*
 * Remembers which form one of two menu entries was clicked on, and after that menu action runs,
 * moves focus to that form's "grpCodBox" edit text.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    internal class ResourceGroupContextHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Saved before the menu action runs; the after-click handler reads this field
                    // instead of the event's form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Relies on mForm having been set by the before-click handler for the same
                    // menu IDs.
                    FormTools.SetFocusOnEditTextItem(mForm, "grpCodBox");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
