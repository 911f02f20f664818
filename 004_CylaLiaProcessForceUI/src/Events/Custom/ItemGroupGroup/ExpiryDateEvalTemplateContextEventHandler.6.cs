/*
 * Handles clicks on menu UIDs 1281 and 1282 for the context that EnableEvent registers as
 * DORBEFEN_EvalTemplate. OnMenuClickBefore saves the current form in mForm. OnMenuClickAfter then
 * puts focus on that form's CodeEdt edit text item. So for one click, the before handler must run
 * first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MainMenu;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Localization;
using CylaLia.ProcessForce.UI.MainMenu;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom;
using PostSharp.Patterns.Diagnostics.Custom.Backends.DebugOutput;
using PostSharp.Patterns.Diagnostics.Custom.Backends.NLog;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Any other menu UID leaves mForm unchanged. OnMenuClickAfter checks the same two
                // UIDs, so it only uses a form saved here.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") mForm = menuEvent.CurrentForm;
            }
            catch (Exception ex)
            {
                // The bare throw rethrows the exception unchanged, so the caller still receives
                // it.
                throw;
            }
        }
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
