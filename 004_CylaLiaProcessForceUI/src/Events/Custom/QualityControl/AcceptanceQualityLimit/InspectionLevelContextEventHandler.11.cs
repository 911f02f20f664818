/*
 * Handles two context menu commands on the form type named in the attribute. Before the click it
 * keeps the current form in mForm, and after the click it moves focus to the aqlCodTbx edit text
 * on that stored form, so the after step relies on the before step having run first for the same
 * menu.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.DI;
using CylaLia.Core.Services.Interfaces;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Commons.Extensions;
using CylaLia.ProcessForce.Models.Manufacturing.Interfaces;
using CylaLia.ProcessForce.Models.Quality.ViewModel;
using CylaLia.ProcessForce.Services.Quality;
using Models.Manufacturing.Interfaces;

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
                // Uses the form kept before the click instead of reading it from this event.
                FormTools.SetFocusOnEditTextItem(mForm, "aqlCodTbx");
            }
        }
    }
}
