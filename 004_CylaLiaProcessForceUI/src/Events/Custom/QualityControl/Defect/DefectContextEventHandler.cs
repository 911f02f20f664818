/*
 * Puts keyboard focus on the defCodTbx edit box of the DORBEFEN_Defect form when menu item 1281 or
 * 1282 is clicked, remembering the form before the click and using it afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    internal class DefectContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is stored here because OnMenuClickAfter reads mForm, not the event's
                // form; the before and after handlers must run in that order.
                mForm = menuEvent.CurrentForm;
            }
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Any other menu ID leaves focus as it was.
                FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
            }
        }
    }
}
