/*
 * Handles two menu IDs: the before-click step saves the current form in mForm, and the after-click
 * step reuses that saved form to focus the wrdCodeTbx edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal class WordbookContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        /// <summary>
        /// Depends on OnMenuClickBefore having stored mForm for the same menu ID; otherwise focus
        /// goes to whichever form was saved earlier.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "wrdCodeTbx");
            }
        }
    }
}
