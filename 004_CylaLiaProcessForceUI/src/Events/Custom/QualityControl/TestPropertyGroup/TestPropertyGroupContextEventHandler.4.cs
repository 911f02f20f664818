/*
 * Remembers the current form when menu 1281 or 1282 is clicked on the test property group form.
 * After that menu action completes, it moves focus to the tpgCodTbx edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using SAPbouiCOM.Framework;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    class TestPropertyGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is stored in the inherited mForm field so OnMenuClickAfter can reach
                // it, which means the before step must run first.
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form captured in OnMenuClickBefore, not the one on this event.
                FormTools.SetFocusOnEditTextItem(mForm, "tpgCodTbx");
            }
        }
    }
}
