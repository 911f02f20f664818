/*
 * Restores focus on the DORBEFEN_SCReasonCodes form. When menu 1281 or 1282 is chosen, the current
 * form is kept in mForm before the menu runs. After the menu runs, the edit text CodBox on that
 * saved form gets focus.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasons
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282")))
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282")))
            {
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
    }
}
