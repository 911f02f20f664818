/*
 * When menu 1281 or 1282 is clicked, remembers the current form and, after the menu action runs,
 * puts focus on its CodBox edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    [LogExceptions]
    class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is kept in mForm because the After handler reads it from there, not
                // from its own event.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // This depends on the Before handler having stored mForm for the same click.
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
