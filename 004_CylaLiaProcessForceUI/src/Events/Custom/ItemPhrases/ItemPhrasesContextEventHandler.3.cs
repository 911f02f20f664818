/*
 * For menu IDs 1281 and 1282, records the current form before the click is handled, then moves
 * focus to that form's "CodBox" edit text afterwards; the mForm field carries the form from the
 * first handler to the second.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Stored here so that OnMenuClickAfter can focus a field on the same form.
                    this.mForm = menuEvent.CurrentForm;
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
                    // Depends on OnMenuClickBefore having run first for the same menu ID to set
                    // mForm.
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
