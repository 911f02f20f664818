/*
 * Puts focus on the rsnCodTbx edit text after menu commands 1281 or 1282 run: the before handler
 * stores the current form in mForm and the after handler reads it back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal class ReasonNcmrContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Handles only forms of type DORBEFEN_ReasonNcmr.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Other menu IDs leave mForm as an earlier click set it.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch
            {
                // Rethrows with the original stack trace intact.
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Relies on OnMenuClickBefore having stored this click's form.
                    FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
