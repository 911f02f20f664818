/*
 * Moves focus to the form's "CodBox" edit text after menu actions "1281" and "1282", carrying the
 * form from the before callback to the after callback in mForm.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    [Log]
    class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Uses the form stored by OnMenuClickBefore for the same menu UID, since mForm is
            // assigned only there.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
        }
    }
}
