/*
 * After menu commands 1281 or 1282 on the form enabled as DORBEFEN_ReasonNcmr, focus moves to the
 * rsnCodTbx edit box. The before-click handler stores the current form in mForm and the
 * after-click handler uses that stored form, so the two must run in that order for the same click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    class ReasonNcmrContextEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Other menu UIDs leave mForm unchanged, so it still holds the form from the
                    // last matching click.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch { throw; }
        }
        
        public override void OnMenuClickAfter(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
                }
            }
            catch { throw; }
        }
    }
}
