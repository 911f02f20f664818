/*
 * Puts the focus back on the "CodeEdt" edit text after menu items "1281" or "1282" run. The
 * before-click handler stores the current form in mForm, and the after-click handler reads that
 * stored form. The before handler must therefore run first for the same click.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_SerialTemplate")]
    [PSysLog(LogLevel.Info, logResult: false)]
    internal class SerialTemplateContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    //Remember the form so its edit text can get the focus afterwards
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the stored mForm, not menuEvent.CurrentForm, so the focus goes to the
                    // form that was current before the menu action ran.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
