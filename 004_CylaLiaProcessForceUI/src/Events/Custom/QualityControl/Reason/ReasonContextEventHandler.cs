/*
 * Puts the cursor in the rsnCodTbx edit box once menu command 1281 or 1282 completes, using the
 * form that the before-click handler saved for the same command.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The after-click handler reads mForm rather than the event's form, so skipping
                // this leaves it with an unset or earlier form.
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
