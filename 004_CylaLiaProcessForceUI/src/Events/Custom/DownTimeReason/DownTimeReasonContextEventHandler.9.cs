/*
 * Puts the cursor in CodBox after menu 1281 or 1282 on the reason-code form. The before-click step
 * saves the form in mForm and the after-click step focuses that saved form, so both must fire for
 * the same click.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonContextEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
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
