/*
 * When menu 1281 or 1282 is clicked on the DORBEFEN_Wordbook form, the form is remembered before
 * the click and, after it, input focus is placed in that form's wrdCodeTbx field.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal partial class WordbookContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                var form = menuEvent.CurrentForm;
                // mForm is kept so that the After handler focuses the same form the Before handler
                // saw.
                mForm = form;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "wrdCodeTbx");
            }
        }
    }
}
