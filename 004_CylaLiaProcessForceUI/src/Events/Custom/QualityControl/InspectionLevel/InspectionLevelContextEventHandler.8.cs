/*
 * Stores the current form when either of two menu items is clicked, then, after the click is
 * processed, moves focus to the inspCodTbx edit text on that stored form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    /// <summary>
    /// Inspection Level Context
    /// </summary>
    [LogException,Trace(AttributeExclude = true)]
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Kept in mForm so that OnMenuClickAfter can reach this form, because the
                // after-handler reads only the stored value and never reads the event's form.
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
