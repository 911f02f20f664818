/*
 * Moves keyboard focus to the oprCodBox field after menu item 1281 or 1282 is clicked on a
 * matching form. The before handler saves the current form in mForm, and the after handler then
 * focuses the field on that saved form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;

    /// <summary>
    /// Handles context menu events only for forms of type DORBEFEN_ItemGrpGrp, sharing the form
    /// between both handlers through mForm.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Saved here because the after handler reads mForm instead of the event's
                    // form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception e)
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
                    // Repeats the before handler's ID check, so both handlers act on the same menu
                    // clicks.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
