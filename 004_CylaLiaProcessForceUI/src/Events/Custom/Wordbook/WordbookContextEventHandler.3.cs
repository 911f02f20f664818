/*
 * Moves keyboard focus to the wrdCodeTbx edit text on the DORBEFEN_Wordbook form after menu 1281
 * or 1282 is clicked. It stores the form in mForm before the click so the after-click handler can
 * use it.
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
                mForm = menuEvent.CurrentForm;
        }

        /// <summary>
        /// Uses mForm as set by OnMenuClickBefore for the same click, so both handlers must check
        /// the same menu UIDs.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "wrdCodeTbx");
        }
    }
}
