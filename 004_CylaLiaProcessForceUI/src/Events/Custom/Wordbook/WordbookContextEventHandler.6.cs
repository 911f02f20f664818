/*
 * Puts focus on the wrdCodeTbx edit text after either of two menu items is clicked. The
 * before-handler saves the current form in mForm and the after-handler reads it, so the after step
 * depends on the before step having run for the same click.
 */
using CylaLia.ProcessForce.UI.Menus.Custom;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using Menus = CylaLia.ProcessForce.UI.Menus;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    /// <summary>
    /// Events are enabled only for the DORBEFEN_Wordbook form.
    /// </summary>
    [EnableEvent("DORBEFEN_Wordbook")]
    class WordbookContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The same two menu IDs are checked in the after-handler. Changing one list
                // without the other would leave mForm unset or stale.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the form saved before the click, not menuEvent.CurrentForm.
                    FormTools.SetFocusOnEditTextItem(mForm, "wrdCodeTbx");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
