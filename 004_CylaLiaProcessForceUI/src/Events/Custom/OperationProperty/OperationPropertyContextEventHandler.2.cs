/*
 * Remembers the current form before either of two menu commands runs, then moves focus to that
 * form's oprCodBox edit text once the command has run.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyContextEventHandler : ApplicationContextMenuEvent
    {
        [ExtremelyDetailedLog]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The after handler reads mForm rather than its own event's form, so it relies on
                // this assignment having run first for the same menu UID.
                mForm = menuEvent.CurrentForm;
            }
        }

        [ExtremelyDetailedLog]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
            }
        }
    }
}
