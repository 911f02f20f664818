/*
 * For menu UIDs 1281 and 1282, stores the current form in mForm before the menu action runs and,
 * once it has run, puts focus on that form's aqlCodTbx edit text.
 */
using CylaLia.Core;
using CylaLia.Core.Icons;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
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
                // Uses the form saved by OnMenuClickBefore for the same UIDs rather than reading
                // it from menuEvent, so the before handler must have run first.
                FormTools.SetFocusOnEditTextItem(mForm, "aqlCodTbx");
            }
        }

    }
}
