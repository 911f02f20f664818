/*
 * Moves keyboard focus to the sampCodTbx edit field after either of two context menu commands
 * runs, capturing the form in the before-phase and reusing it in the after-phase.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal class SamplingTableContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Only the two listed menu IDs update mForm, so other menu clicks leave it
                // unchanged.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Relies on mForm having been set by OnMenuClickBefore for the same click.
                FormTools.SetFocusOnEditTextItem(mForm, "sampCodTbx");
            }
        }
    }
}
