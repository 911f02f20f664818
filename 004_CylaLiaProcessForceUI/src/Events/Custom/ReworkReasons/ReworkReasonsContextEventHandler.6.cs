/*
 * For the DORBEFEN_RWReasonCodes form, menu clicks 1281 and 1282 move the cursor to CodBox: the
 * before-click step stores the current form in mForm, and the after-click step focuses CodBox on
 * that stored form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonsContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Relies on the before-click step having set mForm for this same menu click.
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
