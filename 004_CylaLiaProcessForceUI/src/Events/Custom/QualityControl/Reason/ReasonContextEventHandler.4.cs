/*
 * For the two menu UIDs, the form current before the click is stored in mForm, and after the click
 * focus moves to its "rsnCodTbx" edit text, so the before step must run first.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    internal class ReasonContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Saved here because the after handler reads mForm rather than the event's form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form captured in the before step of the same menu click.
                FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");

            }
        }
    }
}
