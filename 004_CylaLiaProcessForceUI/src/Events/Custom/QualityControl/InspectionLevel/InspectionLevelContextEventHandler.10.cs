/*
 * Moves focus to the inspCodTbx edit text after context menu clicks 1281 or 1282, keeping the
 * click's form in mForm between the before and after steps.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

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
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form that OnMenuClickBefore stored for this same click.
                FormTools.SetFocusOnEditTextItem(mForm, "inspCodTbx");
            }
        }
    }
}
