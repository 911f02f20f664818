/*
 * Captures the current form before either of two menu commands runs, then moves focus to its
 * grpCodBox edit field afterwards; the After handler relies on mForm having been set by the Before
 * handler for the same command.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    ///     Class - handler for Context Menu Events on Resource Group form
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    class ResourceGroupContextHandler : ApplicationContextMenuEvent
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
                // Uses the form stored in OnMenuClickBefore, not menuEvent.CurrentForm.
                FormTools.SetFocusOnEditTextItem(mForm, "grpCodBox");
            }
        }
    }
}
