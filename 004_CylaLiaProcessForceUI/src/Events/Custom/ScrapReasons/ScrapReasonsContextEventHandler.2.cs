/*
 * For DORBEFEN_SCReasonCodes forms, remembers the current form before menu 1281 or 1282 runs.
 * After that menu runs, it moves focus to the CodBox edit text on that form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasons
{
    /// <summary>
    /// Only forms of type DORBEFEN_SCReasonCodes raise these menu events here.
    /// </summary>
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // OnMenuClickAfter reads the form from this stored field, not from its own
                    // event, so this step must come first.
                    this.mForm = menuEvent.CurrentForm;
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
                    // If OnMenuClickBefore did not run for this click, mForm may hold an earlier
                    // form or not be set.
                    this.mForm.SetFocusOnEditTextItem("CodBox");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
