/*
 * Handles context-menu clicks for the form named in the EnableEvent attribute. Before menu 1281 or
 * 1282 runs, it stores the current form in mForm; after the menu runs, it focuses the rsnCodTbx
 * edit text on that stored form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    class ReasonNcmrContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Saved here so the after-click handler can reach this same form.
                    mForm = menuEvent.CurrentForm;
                }

            }
            catch (Exception)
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
                    // Uses the mForm stored in the before-click handler for the same menu IDs.
                    FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
