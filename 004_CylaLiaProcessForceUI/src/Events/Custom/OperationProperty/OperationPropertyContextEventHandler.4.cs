/*
 * When either of two menu items is clicked, the form current before the click is stored in mForm,
 * and after the click focus moves to its "oprCodBox" edit text.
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
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282" )
            {
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Relies on OnMenuClickBefore having run first for this click to set mForm.
                FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
            }
        }
    }
}
