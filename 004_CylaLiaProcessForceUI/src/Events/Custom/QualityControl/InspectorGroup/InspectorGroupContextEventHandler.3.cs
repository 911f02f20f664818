/*
 * Reacts to two context menu IDs on the inspector group form. Before the click it saves the
 * current form in mForm, and after the click it puts focus on the insCodTbx edit text of that
 * saved form.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using IApplication = CylaLia.ProcessForce.API.IApplication;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal class InspectorGroupContextEventHandler : ApplicationContextMenuEvent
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
                // This uses the form saved by OnMenuClickBefore, so the after step depends on the
                // before step having run for the same menu ID.
                FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
            }
        }
    }//end of class
}//end of namespace
