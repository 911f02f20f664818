/*
 * Handles context-menu clicks for the DORBEFEN_AccQualLmt form. For menu 1281 or 1282, the
 * before-click handler stores the current form in mForm, and the after-click handler then puts
 * focus on that form's aqlCodTbx edit box.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        [ExtremelyVerbose]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        [ExtremelyVerbose]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // This uses the form stored by OnMenuClickBefore, so the before handler must have
                // run for the same menu click.
                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "aqlCodTbx");
            }
        }
    }
}
