/*
 * When menu 1281 or 1282 is clicked on the DORBEFEN_EvalTemplate form, this puts the cursor in the
 * CodeEdt edit text once the click has been handled. The before-handler saves the current form in
 * the inherited mForm field and the after-handler reads it back, so the before call must run first
 * for the same click.
 */
using System;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Bound to the DORBEFEN_EvalTemplate form only, so the item ID passed to the focus call below
    /// must exist on that form.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The form is stored here because the after-handler takes its form from this
                    // field, not from its own event.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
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
