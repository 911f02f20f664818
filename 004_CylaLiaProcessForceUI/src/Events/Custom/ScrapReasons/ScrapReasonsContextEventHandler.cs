/*
 * For the same form type, remembers the current form when either of two menu items is clicked.
 * After the click completes, it moves focus to the edit text item CodBox on that remembered form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasons
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonsContextEventHandler : ApplicationContextMenuEvent
    {

        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is kept in mForm so the after-click handler works on the form captured
                // before the click.
                mForm = menuEvent.CurrentForm;
            }
        }
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
