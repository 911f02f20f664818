/*
 * Handles two menu commands on the inspection level form: before the command runs, it records the
 * current form, and afterwards it puts focus on that form's inspection code field.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;
    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The after-click step reads mForm, so it relies on this before-click step having
                // run for the same menu command.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "inspCodTbx");
            }
        }
    }
}
