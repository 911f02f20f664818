/*
 * On clicks of menu items "1281" or "1282", the before-click handler stores the current form in
 * mForm, and the after-click handler puts focus on that form's "wrdCodeTbx" edit text, so the two
 * overrides must run in that order.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal class WordbookContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The include filter limits logged parameters to those matching "^BubbleEvent" or exactly
        /// "menuEvent", with output capped at 512.
        /// </summary>
        [ExtremeLogging(LogIncludeFilter = "^BubbleEvent|^menuEvent$", CaptureControlFlowAnomalies = true, CaptureParameters = true, IsCurrentTimestampEnabled = true, IsExecutionTimeEnabled = true, IsInputLoggingEnabled = ExtremeLoggingInputMode.BeforeAndAfter, MaximumOutputSize = 512,LogKind=LogKind.Exception)]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if ((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282"))
            {
                // The form is saved here because the after-click handler reads mForm, not the
                // event's form.
                mForm = menuEvent.CurrentForm;
            }
        }
        [ExtremeLogging(LogIncludeFilter = "^BubbleEvent|^menuEvent$", CaptureControlFlowAnomalies = true, CaptureParameters = true, IsCurrentTimestampEnabled = true, IsExecutionTimeEnabled = true, IsInputLoggingEnabled = ExtremeLoggingInputMode.BeforeAndAfter, MaximumOutputSize = 512,LogKind=LogKind.Exception)]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if ((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282"))
            {
                // If no before-click ran for this menu ID, mForm holds whatever was stored
                // earlier.
                FormTools.SetFocusOnEditTextItem(mForm, "wrdCodeTbx");
            }
        }
    }
}
