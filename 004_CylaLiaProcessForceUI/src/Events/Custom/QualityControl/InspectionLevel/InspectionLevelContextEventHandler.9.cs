/*
 * Puts focus on the inspection code text box after either of two menu commands, holding the form
 * from the before-click so the after-click can reach it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The form is stored here because the after-click handler reads mForm instead of the
            // event's form.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This relies on the before-click having run for the same menu ID; otherwise mForm
            // holds an earlier or unset form.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "inspCodTbx");
        }
    }
}
