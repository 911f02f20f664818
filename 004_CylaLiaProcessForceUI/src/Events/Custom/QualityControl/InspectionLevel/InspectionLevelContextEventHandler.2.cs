/*
 * Reacts to context menu clicks on menus 1281 and 1282 in two phases: the before-phase stores the
 * current form in mForm, and the after-phase moves focus to that form's inspCodTbx edit field.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.MenuLoaders;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Document;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The after-phase reads mForm instead of the event, so it depends on this step
                // having run first for the same click.
                mForm =  menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm,"inspCodTbx" );
            }
        }
    }
}
