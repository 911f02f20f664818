/*
 * Moves keyboard focus to the CodBox field of the DORBEFEN_DTReasonCodes form after a menu click
 * with UID 1281 or 1282. OnMenuClickBefore captures the form in mForm, and OnMenuClickAfter reads
 * it back, so the focus step depends on the before-handler having run for the same click.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTimeReasonCodes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.Logic;
using PostSharp.Aspects.Advices;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    /// <summary>
    /// Handles find and add menu events for the DORBEFEN_DTReasonCodes form by moving focus to the
    /// code field.
    /// </summary>
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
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
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the form stored before the click rather than menuEvent.CurrentForm.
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
