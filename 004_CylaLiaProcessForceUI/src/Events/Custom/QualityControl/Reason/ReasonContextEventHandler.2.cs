/*
 * Moves focus to the rsnCodTbx edit text after menu 1281 or 1282 is clicked: the before-handler
 * stores the current form in mForm, and the after-handler asks FormTools to focus that form's
 * field.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Reason")]
    [PostSharp.Patterns.Diagnostics.Log]

    internal class ReasonContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" ||
                menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" ||
                menuEvent.MenuUID == "1282")
            {
                // Uses the form stored in the before-handler, so the before and after calls must
                // pair up for the same click.
                FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
            }
        }
    }
}
