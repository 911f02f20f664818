/*
 * Remembers which form a context menu click applies to before menu items 1281 or 1282 run, then
 * puts focus on that form's CodBox field once they finish. The after-click step relies on the
 * before-click step having already stored the form in mForm.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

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
                    // The form is saved here so the after-click handler works on the form that was
                    // current when the click began.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception)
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
                    // Only the same two menu IDs are checked, so mForm has been set by the
                    // before-click handler.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
