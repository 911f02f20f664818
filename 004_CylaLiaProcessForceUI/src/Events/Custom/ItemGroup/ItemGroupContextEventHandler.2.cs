/*
 * Moves focus to the CodBox edit text after either of two menu commands: the before-click handler
 * stores the current form in mForm, and the after-click handler reads that field, so it relies on
 * the before handler running first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The after-click handler focuses mForm, not its own event's form, so the form
                    // must be captured here.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch { throw; }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch { throw; }
        }
    }
}
