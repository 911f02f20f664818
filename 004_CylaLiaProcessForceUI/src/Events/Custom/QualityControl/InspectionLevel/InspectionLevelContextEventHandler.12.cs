/*
 * Moves the cursor to the inspection level code field on the DORBEFEN_InspectionLvl form after the
 * user picks Find or Add from the context menu; the before-handler stores the form in mForm and
 * the after-handler reads it back.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelContextEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") //Find or add record through context menu
            {
                // The form is kept in mForm because the after-handler for the same click needs it
                // to place the focus.
                mForm = menuEvent.CurrentForm as Form;
            }
            return;
        }

        public override void OnMenuClickAfter(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") //Find or add record through context menu
            {
                // This relies on mForm having been set by the before-handler for this click.
                FormTools.SetFocusOnEditTextItem(mForm, "inspCodTbx");
            }
            return;
        }
    }
}
