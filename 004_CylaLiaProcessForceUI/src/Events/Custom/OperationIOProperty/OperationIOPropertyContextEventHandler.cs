/*
 * Returns keyboard focus to the oprCodBox edit field after menu commands 1281 or 1282 run.
 * OnMenuClickBefore stores the event's current form in mForm, and OnMenuClickAfter focuses the
 * field on that stored form, so the before-click handler must run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ViewModels.Forms;
using CylaLia.Core.UI.ViewModels.Items;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.UI.Events.Base;
using Logger = CylaLia.ProcessForce.Utils.Logger;
using CylaLia.ProcessForce.UI.ViewModels.Items;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.ViewModels.Supportive;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored because the after-click handler reads mForm rather than its own event's
                // form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Only the same two UIDs checked in OnMenuClickBefore reach this call.
                FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
            }
        }

    }
}
