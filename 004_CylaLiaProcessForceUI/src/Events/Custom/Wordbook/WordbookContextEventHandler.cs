/*
 * Handles context-menu clicks on the wordbook form: before menu items "1281" or "1282" run, it
 * stores the current form, and after they run it moves focus to that form's "wrdCodeTbx" edit
 * text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookContextEventHandler : ApplicationContextMenuEvent
    {
        override public void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") { 
                this.mForm = menuEvent.CurrentForm;
            }
        }

        override public void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form stored by OnMenuClickBefore rather than reading it from this
                // event.
                FormTools.SetFocusOnEditTextItem(this.mForm, "wrdCodeTbx");
            }
        }
    }
}
