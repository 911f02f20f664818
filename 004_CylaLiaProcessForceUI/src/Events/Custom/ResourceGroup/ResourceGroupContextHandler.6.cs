/*
 * Stores the current form when menu 1281 or 1282 is clicked, and after that click moves focus to
 * the grpCodBox edit text on the stored form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [ExtremeLogging]
    [EnableEvent("DORBEFEN_ResourceGroup")]
    class ResourceGroupContextHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Relies on mForm set by the before handler for the same menu click.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "grpCodBox");
        }
    }
}
