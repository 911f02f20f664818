/*
 * Moves keyboard focus to the CodBox edit field after menu entries 1281 or 1282 are clicked, using
 * the form captured from the same click before it was handled.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Kept in mForm so the after handler can focus the field on this same form.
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
