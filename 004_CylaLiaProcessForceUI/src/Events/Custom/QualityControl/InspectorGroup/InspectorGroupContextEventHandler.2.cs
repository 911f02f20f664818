/*
 * When menu 1281 or 1282 fires on this form, the handler stores the current form before the menu
 * runs and then focuses the "insCodTbx" edit text afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal class InspectorGroupContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Written by OnMenuClickBefore and read by OnMenuClickAfter, so the after-step depends on
        /// the before-step having run for the same menu.
        /// </summary>
        private SAPbouiCOM.Form mForm;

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
                // Uses the form stored in the before-step, not the one on this event.
                FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
            }
        }
    }
}
