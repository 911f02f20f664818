/*
 * Moves keyboard focus to the CodBox edit text when menu 1281 or 1282 is used on the form type
 * named in EnableEvent. The before-click handler stores the current form in the shared mForm field
 * and the after-click handler reads it, so the before step must run first for the same menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Utils;
using CylaLia.ProcessForce.API.Items.CompanySettings;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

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
                    // The after handler reads mForm instead of the event's own form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception Exception)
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
                    mForm.SetFocusOnEditTextItem("CodBox");
                }
            }
            catch (Exception Exception)
            {
                throw;
            }
        }
    }
}
