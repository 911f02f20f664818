/*
 * For menu 1281 or 1282, records the current form before the menu runs, then focuses its rsnCodTbx
 * edit text after the menu runs.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // OnMenuClickAfter reads mForm rather than its own event's form, so this must be
                // set first.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
            }
        }
    }
}
