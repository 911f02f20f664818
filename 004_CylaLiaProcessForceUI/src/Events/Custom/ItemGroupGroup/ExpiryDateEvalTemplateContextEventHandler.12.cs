/*
 * Handles context-menu IDs 1281 and 1282: before the click it stores the current form in the
 * inherited mForm field, and after the click it puts focus on that form's CodeEdt edit text.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using global::CylaLia.Core.UI.Events;
    using global::CylaLia.ProcessForce.API.UI.Tools;
    using global::CylaLia.Core.UI.Attributes;

    using System.Drawing.Design;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateContextEventHandler: ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // This uses the form stored by OnMenuClickBefore, so the before handler must have
                // run for the same menu click.
                FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
            }
        }
    }
}
