/*
 * Stores the current form when menu 1281 or 1282 is clicked, then, after that click finishes,
 * moves focus to the form's aqlCodTbx edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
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
                // Uses the mForm set in OnMenuClickBefore for these same menu IDs, so the before
                // handler must run first.
                FormTools.SetFocusOnEditTextItem(mForm, "aqlCodTbx");
            }
        }
    }
}
