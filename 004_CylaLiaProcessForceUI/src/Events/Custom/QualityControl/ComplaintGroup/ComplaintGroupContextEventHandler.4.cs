/*
 * Handles context-menu clicks for the form registered as DORBEFEN_ComplaintGrp. For menus 1281 or
 * 1282, it saves the current form before the click and then moves focus to that form's CmpCodTbx
 * edit text after the click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if(menuEvent.MenuUID== "1281" || menuEvent.MenuUID == "1282")
                {
                    // The after-click handler reads this saved mForm rather than its own event's
                    // form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Relies on OnMenuClickBefore having set mForm for the same menu click.
                    FormTools.SetFocusOnEditTextItem(mForm, "CmpCodTbx");

                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

    }
}
