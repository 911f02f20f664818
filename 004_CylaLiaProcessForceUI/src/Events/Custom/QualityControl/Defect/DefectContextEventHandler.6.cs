/*
 * Puts focus back on the defCodTbx edit text after menu command 1281 or 1282 on a DORBEFEN_Defect
 * form. The before-click handler stores the current form in mForm, and the after-click handler
 * uses that stored form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    class DefectContextEventHandler : ApplicationContextMenuEvent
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
                // Uses the form stored by OnMenuClickBefore for the same menu UID, rather than
                // reading it from this event.
                FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
            }
        }
    }
}
