/*
 * Handles menu clicks on the DORBEFEN_DTReasonCodes form. Before menu 1281 or 1282 runs, it stores
 * the current form in the inherited mForm field. After the menu runs, it puts focus on that form's
 * "CodBox" edit text.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // This relies on OnMenuClickBefore having stored mForm for the same menu ID.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch (Exception ex)
            {
                throw;
            }


        }
    }
}
