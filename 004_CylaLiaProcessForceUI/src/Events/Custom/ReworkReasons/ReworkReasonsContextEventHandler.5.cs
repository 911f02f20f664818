/*
 * Moves focus to the CodBox edit text after either of two menu commands on forms enabled for
 * DORBEFEN_RWReasonCodes. The before-click handler stores the current form in mForm and the
 * after-click handler reads it, so the two must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    internal class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved in OnMenuClickBefore, not menuEvent.CurrentForm; if that
                // step did not run for this click, whatever mForm held before is used.
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
