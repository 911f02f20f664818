/*
 * Registers an item event handler for the inspection level form and accepts only events whose
 * extended form type matches that same form type.
 */
using PostSharp.Patterns.Diagnostics;

using CylaLia.ProcessForce.UI.Events.MdForm;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.API.Quality;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database.UDO;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.UI.Events.MdForm.QulityControl.InsepctionLvl;
using CylaLia.ProcessForce.API.Models;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelEventHandler : ApplicationItemEvent
    {
        public InspectionLevelEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only on an exact, case-sensitive match, and any other form type, null
            // included, yields false.
            return itemEvent.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
