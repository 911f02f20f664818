/*
 * For "DORBEFEN_InspectorGrp" forms, saves the current form before context menu items "1281" or
 * "1282" run, then focuses its "insCodTbx" edit text afterwards; the after handler depends on the
 * form saved by the before handler.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;

    [EnableEvent("DORBEFEN_InspectorGrp")]

    internal class InspectorGroupContextEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Saved so the after handler can focus the same form.
                this.mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(this.mForm, "insCodTbx");
            }
        }
    }
}
