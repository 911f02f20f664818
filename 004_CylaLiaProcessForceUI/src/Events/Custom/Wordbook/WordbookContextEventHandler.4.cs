/*
 * For menu clicks 1281 and 1282, records the current form before the click and, once the click
 * completes, moves focus on that recorded form to its wrdCodeTbx edit text.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_Wordbook")]
    internal class WordbookContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // OnMenuClickAfter reads mForm instead of its own event's form, so it relies
                    // on this assignment having run first for the same click.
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

                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "wrdCodeTbx");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
