/*
 * After menus "1281" or "1282" on the rework reason form, moves focus to the CodBox field. The
 * form is captured into mForm in the before-click handler and used in the after-click handler, so
 * they must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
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
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
