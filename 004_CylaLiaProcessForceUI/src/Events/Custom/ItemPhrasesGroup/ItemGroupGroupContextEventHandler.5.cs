/*
 * Handles context-menu commands 1281 and 1282 on the form the attribute enables. Before either
 * command runs, it stores the current form in mForm. After it runs, it puts focus in that form's
 * oprCodBox edit text.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The after handler reads this stored form rather than the form on its own
                    // event.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception Ex)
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
                    // Focuses the stored form, so it depends on the before handler having run for
                    // this click.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
    }
}
