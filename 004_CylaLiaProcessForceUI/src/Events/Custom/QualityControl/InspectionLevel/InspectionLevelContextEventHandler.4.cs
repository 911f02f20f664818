/*
 * For the inspection level form, captures the current form before menu 1281 or 1282 runs, then
 * moves focus to its "inspCodTbx" edit text once that menu action finishes.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent(FormID)]
    class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Shared by the two handlers: it is set only in OnMenuClickBefore, so OnMenuClickAfter
        /// depends on the before event having run first for the same menu.
        /// </summary>
        private SAPbouiCOM.Form mForm;

        private const string FormID = "DORBEFEN_InspectionLvl";

        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") mForm = menuEvent.CurrentForm;
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") FormTools.SetFocusOnEditTextItem(mForm, "inspCodTbx");
        }
    }
}
