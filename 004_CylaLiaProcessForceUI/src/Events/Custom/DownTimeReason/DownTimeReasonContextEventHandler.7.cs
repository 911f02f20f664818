/*
 * Handles menu clicks on the down time reason code form. Before menus 1281 or 1282 run, it stores
 * the current form in mForm. After they run, it puts focus on the CodBox field of that stored
 * form, so the after step depends on the before step having run.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Application;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Documents.Reports;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Documents.DownTime;
using CylaLia.ProcessForce.UI.Forms.Master.DownTimeReasonCode;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent(UDO.DownTimeReasonCode)]
    class DownTimeReasonContextEventHandler : ApplicationContextMenuEvent
    {
        [LogAspect]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (string.Equals(menuEvent.MenuUID, "1281") || string.Equals(menuEvent.MenuUID, "1282"))
                {
                    // Captured here because the after handler reads mForm instead of the form
                    // carried by its own event.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogAspect]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Clicks on any other menu leave focus unchanged.
                if (string.Equals(menuEvent.MenuUID, "1281") || string.Equals(menuEvent.MenuUID, "1282"))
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
