/*
 * Before either of two menu commands runs, this stores the current form; after the command runs,
 * it puts focus on that form's "CodBox" edit field.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }


        }
        /// <summary>
        /// This relies on the form that OnMenuClickBefore saved, so it must run after that handler
        /// for the same command.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281"
                || menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");

        }
    }
}
