/*
 * For menu IDs 1281 and 1282, stores the current form in mForm before the menu action runs, then
 * afterwards puts focus on that form's defCodTbx edit text item.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;

    [EnableEvent("DORBEFEN_Defect")]
    class DefectContextEventHandler : ApplicationContextMenuEvent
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
                // Uses the form captured by OnMenuClickBefore, so it depends on that handler
                // having run first for the same menu ID.
                FormTools.SetFocusOnEditTextItem(mForm,"defCodTbx");
            }
        }
    }
}
