/*
 * Moves keyboard focus to the CodeEdt field after menu item 1281 or 1282 is clicked on a matching
 * form. The before handler stores the current form in mForm and the after handler reads it back,
 * so the two must run as a pair for the same click.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;

    /// <summary>
    /// Handles context menu events only for forms of type DORBEFEN_EvalTemplate; the before and after
    /// handlers share the form through mForm.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Any other menu ID leaves mForm unchanged.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception e)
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
                    // Uses the form saved by OnMenuClickBefore, not menuEvent.CurrentForm.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
