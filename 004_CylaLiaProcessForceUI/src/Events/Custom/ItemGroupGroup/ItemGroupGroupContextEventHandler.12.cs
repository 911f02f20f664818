/*
 * Handles context-menu IDs 1281 and 1282 for the form that this handler's attribute enables:
 * before the click it stores the current form in mForm, and after the click it puts focus on that
 * form's oprCodBox edit text.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using global::CylaLia.Core.UI.Events;
    using global::CylaLia.ProcessForce.API.UI.Tools;
    using global::CylaLia.Core.UI.Attributes;

    using System.Drawing.Design;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupContextEventHandler: global::CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form goes into the inherited field rather than a local because
                // OnMenuClickAfter runs as a separate call and needs this same form.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
            }
        }
    }
}
