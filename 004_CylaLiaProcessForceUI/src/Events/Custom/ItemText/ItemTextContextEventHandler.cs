/*
 * Moves focus to the CodBox edit field of a form after menu command 1281 or 1282 runs on it. The
 * before-click handler stores the form in mForm and the after-click handler reads it back, so both
 * must run in that order for one click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// Handles menu events only for the DORBEFEN_IText form.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                {
                    // The form is kept here because the after-click handler uses mForm, not its
                    // own event's form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception) { throw; }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                {
                    // If the before-click step did not run for this click, mForm still holds
                    // whatever form was stored earlier.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch (Exception) { throw; }
        }
    }
}
