/*
 * Moves focus to the defect code edit box after either of two menu commands runs. The before-click
 * hook stores the current form in mForm and the after-click hook reuses it, so the after step
 * relies on the before step having run for the same menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database.UDO;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.API.Quality;
using CylaLia.ProcessForce.UI.Events.MdForm.QulityControl.InsepctionLvl;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    class DefectContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
           if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Captured here because the after hook reads mForm instead of the form on its own
                // event.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
           if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
           {
                FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
           }
        }
    }
}
