/*
 * Stores the current form when menu item 1281 or 1282 is clicked, then moves focus to that form's
 * grpCodBox edit text once the click completes.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    #region Using Directives

    using API.UI.Tools;
    using Core.UI.Attributes;
    using Core.UI.Events;

    #endregion

    [EnableEvent("DORBEFEN_ResourceGroup")]
    internal class ResourceGroupContextHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Saved before the click so the after handler can focus the same form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "grpCodBox");
            }
        }
    }
}
