/*
 * Puts focus on the inspCodTbx edit text once either of two menu commands completes on the
 * DORBEFEN_InspectionLvl form, carrying the form from the before-click event to the after-click
 * event.
 */
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectionLvl")]
    internal class InspectionLevelContextEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored here because the after-click handler reads mForm rather than the event's
                // own form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "inspCodTbx");
            }
        }
    }
}
