/*
 * Handles two menu IDs on the form named by the attribute. Before the click it keeps the current
 * form in mForm, and after the click it puts focus on that form's defCodTbx edit text, so the
 * before handler must run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    class DefectGroupContextEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Captured before the menu action runs, so the after handler works on this
                    // form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch { throw; }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Reads the mForm value set by OnMenuClickBefore for these same two IDs.
                    FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
                }
            }
            catch { throw; }
        }
    }
}
