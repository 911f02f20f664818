/*
 * After either of the two listed menu commands on the DORBEFEN_InspectionLvl context, puts focus
 * on the inspCodTbx edit text. The before-click handler stores the current form in mForm, and the
 * after-click handler reads that form back.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;
    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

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
            if (menuEvent.MenuUID== "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved by OnMenuClickBefore for the same menu ID rather than
                // reading it from this event.
                FormTools.SetFocusOnEditTextItem(mForm, "inspCodTbx");
            }
        }
      
    }
}
