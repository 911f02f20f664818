/*
 * Handles two context menu IDs on the item classification form: before the click it stores the
 * event's current form in mForm, and after the click it moves focus to the CodBox edit text on
 * that stored form, so the after step relies on the before step having run.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "1281":
                    case "1282":
                        // The after handler reads mForm instead of the event's form, so this
                        // assignment is what it acts on.
                        mForm = menuEvent.CurrentForm;
                        break;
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
                switch (menuEvent.MenuUID)
                {
                    case "1281":
                    case "1282":
                        // Any other menu ID leaves focus unchanged.
                        FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
