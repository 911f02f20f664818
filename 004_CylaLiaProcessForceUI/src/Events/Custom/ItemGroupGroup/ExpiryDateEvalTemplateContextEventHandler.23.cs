/*
 * Moves keyboard focus to the "CodeEdt" edit box whenever the Find or Add menu command runs on an
 * evaluation-template form. The before-click handler records the current form in the inherited
 * mForm field, and the after-click handler reads that same field, so for a single click the two
 * handlers must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Runs only for forms of type "DORBEFEN_EvalTemplate"; the menu IDs below are the standard Find
    /// (1281) and Add (1282) commands.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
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
                    // Focus is set only after the command has run, using the form captured before
                    // it; other menu IDs leave focus untouched.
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
