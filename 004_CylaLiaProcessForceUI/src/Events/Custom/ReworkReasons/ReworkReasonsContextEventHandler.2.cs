/*
 * For menu UIDs "1281" and "1282" only, stores the current form in mForm before the click is
 * processed. After the click, it moves focus to that form's "CodBox" edit text.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Operations;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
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
                // The after-click handler reads mForm rather than the event's form. Both handlers
                // test the same UIDs, so mForm is set before it is used.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                    mForm = menuEvent.CurrentForm;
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
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
            catch (System.Exception)
            {
                throw;
            }

        }
    }
}
