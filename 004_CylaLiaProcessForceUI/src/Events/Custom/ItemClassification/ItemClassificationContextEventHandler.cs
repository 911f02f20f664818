/*
 * Moves keyboard focus to the CodBox edit field after menu 1281 or 1282 is clicked. The
 * before-click handler stores the current form in mForm, and the after-click handler reads it
 * back.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationContextEventHandler :
        ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Captured before the menu action runs so that the after-click handler, which
                    // uses mForm rather than the event's form, has a form to focus.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch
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
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
