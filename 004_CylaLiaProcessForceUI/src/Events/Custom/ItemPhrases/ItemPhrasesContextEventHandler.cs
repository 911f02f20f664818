/*
 * Handles two context menu entries, UIDs 1281 and 1282: before the click it remembers the current
 * form, and after the click it puts focus on that form's CodBox edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored so the after-click handler can reach the same form, which relies on this
                // before-click call having run first.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // SetFocus 
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
