/*
 * Reacts to two context menu IDs on the form the attribute binds: before the click it stores the
 * current form in mForm, and after it moves focus to the "oprCodBox" edit text on that form, so
 * the before handler must run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemGroupGroupContextEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only these two menu IDs are captured, and other clicks leave mForm unchanged.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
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
                    // Uses the form saved by the before handler, not one read from this event.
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
