/*
 * Puts focus on the inspCodTbx edit text after menu entries 1281 or 1282 run on
 * DORBEFEN_InspectionLvl forms. The before-click handler stores the form in mForm and the
 * after-click handler reads it, so it must run first.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form captured before the click, not one taken from this event.
                FormTools.SetFocusOnEditTextItem(mForm, "inspCodTbx");
            }
        }
    }
}
