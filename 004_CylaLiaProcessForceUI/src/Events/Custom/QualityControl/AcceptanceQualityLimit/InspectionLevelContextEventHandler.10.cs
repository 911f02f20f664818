/*
 * Remembers the active form before menu actions 1281 or 1282 run, then moves focus to that form's
 * aqlCodTbx edit field once the action has finished.
 */
using CylaLia.ProcessForce.UI.Forms.ADM.QualityControl.InspectionLevelSampling;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_AccQualLmt")]
    internal class InspectionLevelContextEventHandler : global::CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored in mForm because OnMenuClickAfter focuses this form rather than reading
                // it again, so the after handler depends on this one having run first for the same
                // menu action.
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                global::CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(
                    mForm, 
                    "aqlCodTbx"); 
            }
        }
    }
}
