/*
 * When either of the two menu IDs fires on the enabled form, the before-phase stores that form and
 * the after-phase moves input focus to its code edit box. The after-phase reads only the stored
 * form, so it depends on the before-phase having run for the same click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Handles context-menu clicks only for the DORBEFEN_EvalTemplate form; the form seen before the
    /// click is kept so the after-handler can focus its code field.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The after-phase works from this stored reference rather than its own event's
                    // form, so this assignment must happen first for the same menu ID.
                    mForm = menuEvent.CurrentForm;
                        
                }
            }
            catch (Exception)
            {

                // A bare throw rethrows with the original stack trace, so failures still reach the
                // caller unchanged.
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
                    // The ID test matches the before-phase, so focus is only set for clicks whose
                    // form was captured there; "CodeEdt" must match the edit item's ID on that
                    // form.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
  
            }
            catch (Exception)
            {

                throw;
            }
        }

    }
}
