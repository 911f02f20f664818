/*
 * Moves focus to the CmpCodTbx edit text once menu 1281 or 1282 has run: the before-click handler
 * saves the current form in mForm, and the after-click handler reads it back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.CustomEvents;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{

    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupContextEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if(menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved before the click, so this relies on OnMenuClickBefore having
                // run first for the same menu.
                FormTools.SetFocusOnEditTextItem(mForm, "CmpCodTbx");
            }
        }
    }
}
