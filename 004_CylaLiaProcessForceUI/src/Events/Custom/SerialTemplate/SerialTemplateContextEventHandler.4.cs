/*
 * When menu 1281 or 1282 is clicked, puts input focus on the "CodeEdt" edit text of the form that
 * was current at the click. The before-handler stores that form in mForm and the after-handler
 * reads it, so the after-handler depends on the before-handler having run for the same click.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal class SerialTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                        // The after-handler uses this stored form and does not read the form from
                        // its own event.
                        mForm = menuEvent.CurrentForm;
                }
            }
            catch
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
                    // The same two menu IDs are checked as in the before-handler, so mForm was set
                    // during the before phase of this click.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
