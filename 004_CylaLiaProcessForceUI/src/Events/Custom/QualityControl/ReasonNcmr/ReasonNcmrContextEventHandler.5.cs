/*
 * Reacts to two context menu IDs: the before-click handler stores the current form in mForm, and
 * the after-click handler uses that stored form to put focus on the rsnCodTbx edit text.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;

    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal class ReasonNcmrContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the mForm saved in the before-click step, so it assumes that step ran first
                // for this menu click.
                FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
            }
        }
    }
}
