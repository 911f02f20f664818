/*
 * Puts the cursor in the rsnCodTbx edit text of a DORBEFEN_Reason form after menu items 1281 or
 * 1282 run, remembering the form before the click and reusing it afterwards.
 */
using CylaLia.Core.Callbacks;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core.Logging;
using Logger = CylaLia.ProcessForce.API.Core.Logging.Logger;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonContextEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Captured before the menu action; OnMenuClickAfter reuses it, so that handler
                // relies on this step having run for the same click.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
            }
        }
    }
}
