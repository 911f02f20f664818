/*
 * Handles context menu clicks for the event named in the attribute: for menu 1281 or 1282, the
 * before handler records the current form and the after handler uses that form to put focus on the
 * oprCodBox field.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using System;

    using CylaLia.ProcessForce.API.UI.Tools;

    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                        // The form is stored here because the after handler reads mForm, not the
                        // event, so this step has to run first for the same click.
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
                    // Uses the form saved by the before handler for this click.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
