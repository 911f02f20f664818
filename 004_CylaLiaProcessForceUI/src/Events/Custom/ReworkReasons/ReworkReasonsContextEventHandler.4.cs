/*
 * Puts focus on the "CodBox" edit field after menu clicks "1281" or "1282" on forms tied to
 * "DORBEFEN_RWReasonCodes". The before-click handler saves the form in mForm, and the after-click
 * handler reads that saved form, so the two calls must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Tables;
using CylaLia.ProcessForce.API.Core.Tables.TableRows;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Saves the form here because OnMenuClickAfter uses mForm rather than
                    // menuEvent.CurrentForm.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception)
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
                    // Uses the form saved in the before-click step, so mForm must already be set
                    // for this menu click.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
