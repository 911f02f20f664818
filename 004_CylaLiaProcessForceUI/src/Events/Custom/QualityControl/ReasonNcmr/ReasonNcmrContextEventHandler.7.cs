/*
 * For menu clicks 1281 and 1282 on the DORBEFEN_ReasonNcmr form, the form is stored in mForm
 * before the click. After the click, focus goes to the rsnCodTbx text box on that stored form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    class ReasonNcmrContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // mForm carries the form from the before event to the after event of the same
                // click.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                 FormTools.SetFocusOnEditTextItem(mForm,"rsnCodTbx");
            }
        }
    }
}
