/*
 * Records the active form before menu 1281 or 1282 runs, then moves focus to its CodBox edit text
 * afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.SAP;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextContextEventHandler:ApplicationContextMenuEvent{

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            //setting the reference to the form
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is kept in mForm because the after handler reads it, so this before
                // call must run first for the same menu click.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            //giving focus on code of Item Text item
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // This uses the form captured before the menu action, not the event's form at this
                // point.
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
