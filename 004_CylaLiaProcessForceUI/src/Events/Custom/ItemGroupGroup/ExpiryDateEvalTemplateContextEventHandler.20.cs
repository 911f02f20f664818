/*
 * Moves keyboard focus to the CodeEdt edit box after menu item 1281 or 1282 is clicked. The
 * before-click handler stores the clicked form in mForm, and the after-click handler reads it
 * back. Focus therefore depends on the before handler having run for the same click.
 */
using CylaLia.Core.DI;
using CylaLia.Core.Logger;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventDTO;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Handles context-menu events only for forms of type DORBEFEN_EvalTemplate.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    [ExtremeDebug(Source = "ExpiryDateEvalTemplateContextMenuEventHandler")]
    [ExtremeWarning]
    class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // mForm is written only for these two menu IDs, so other menu clicks leave the
                    // previously stored form in place.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch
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
                    // Uses the form captured before the click rather than the after-event's form.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
