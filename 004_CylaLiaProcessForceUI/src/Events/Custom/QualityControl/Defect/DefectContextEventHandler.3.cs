/*
 * Moves focus to the defCodTbx edit text after menu 1281 or 1282 is clicked: the before-click
 * handler keeps the current form in mForm for the after-click handler.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Defect")]
    class DefectContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
            return;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form stored by the before-click handler, so that handler must run first
                // for the same menu.
                FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
            }
            return;
        }
    }
}
