/*
 * Remembers the current form when menu 1281 or 1282 is clicked, then after that menu action moves
 * focus to that form's inspCodTbx edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The after-handler reads mForm, so this must run first for the same click; any
                // other menu leaves mForm unchanged.
                this.mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(this.mForm, "inspCodTbx");
            }
        }
    }
}
