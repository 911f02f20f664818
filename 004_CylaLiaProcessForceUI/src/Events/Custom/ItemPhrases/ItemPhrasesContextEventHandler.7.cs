/*
 * Moves focus to the CodBox edit field after menu item 1281 or 1282 is clicked, using the form
 * stored by the before-click handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Stored here because the after-click handler reads mForm instead of its own
                    // event's form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // This checks the same two menu IDs as before the click, so mForm holds the
                    // form stored for this click.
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
