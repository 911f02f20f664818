/*
 * Reacts to context-menu clicks with UIDs 1281 or 1282: before the click it records the current
 * form, and after the click it puts focus on that form's CodBox edit text.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Kept in mForm because the after-click handler reads this field, not its own
                // event's form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
