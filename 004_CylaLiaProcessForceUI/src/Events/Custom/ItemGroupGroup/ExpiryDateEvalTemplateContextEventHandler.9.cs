/*
 * Puts focus on the CodeEdt field after menu command 1281 or 1282 runs. The form is captured
 * before the click and reused afterwards.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

[EnableEvent("DORBEFEN_EvalTemplate")]
internal class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
{
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            mForm = menuEvent.CurrentForm;
    }

    /// <summary>
    /// Relies on mForm having been set by OnMenuClickBefore for the same command. Other menu IDs
    /// leave focus untouched.
    /// </summary>
    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
    }
}
