/*
 * Puts focus on the insCodTbx edit text after menu commands 1281 or 1282 run; the before-click
 * handler stores the form in mForm for the after-click handler to use.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The after-click step reads mForm, so it must be stored here, before the
                    // command runs.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception e)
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
                    // Uses the form stored in mForm before the click, not the event's CurrentForm.
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
