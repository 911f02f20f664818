/*
 * Before either of two menu commands runs on this form, the form is captured. Afterwards focus
 * moves to its "CodBox" edit text.
 */
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Localization;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasons
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored here so the after-click handler uses the form the menu acted on.
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
        }
    }
}
