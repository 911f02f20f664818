/*
 * After menu 1281 or 1282 runs on a complaint group form, focus moves to the CmpCodTbx edit text.
 * The before-click handler stores the current form in mForm and the after-click handler reads it
 * back, so both must see the same click in that order.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.SBO;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    /// <summary>
    /// Handles menu events only for forms of type DORBEFEN_ComplaintGrp, so other forms' menu clicks
    /// never reach this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored because the after-click handler uses mForm rather than its own event's
                // form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // If the before-click step skipped this click, mForm still holds whatever form was
                // stored last.
                FormTools.SetFocusOnEditTextItem(mForm, "CmpCodTbx");
            }
        }
    }
}
