/*
 * Handles two context-menu ids. Before the click it stores the current form in mForm, and after
 * the click it moves focus to that form's inspCodTbx edit text, so the two calls depend on running
 * in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (menuEvent.MenuUID)
            {
                case "1281":
                case "1282":
                {
                    mForm = menuEvent.CurrentForm;
                        break;
                    }
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (menuEvent.MenuUID)
            {
                case "1281":
                case "1282":
                {
                    // This uses the form saved in OnMenuClickBefore. If that call has not run,
                    // mForm may be unset or hold an earlier form.
                    FormTools.SetFocusOnEditTextItem(mForm, "inspCodTbx");
                        break;
                    }
            }
        }
    }
}
