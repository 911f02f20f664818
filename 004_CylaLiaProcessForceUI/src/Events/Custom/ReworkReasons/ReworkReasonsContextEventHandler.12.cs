/*
 * Puts input focus on the CodBox edit field after either of two menu commands. The before-click
 * handler stores the current form in mForm, and the after-click handler then focuses the field on
 * that stored form.
 */
using CylaLia.Core.UI.Data;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The after handler reads mForm, so it must be set here first; without a
                    // matching before event, it uses whatever form was stored earlier.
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
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
