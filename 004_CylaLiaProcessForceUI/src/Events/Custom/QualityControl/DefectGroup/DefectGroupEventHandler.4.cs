/*
 * Accepts item events only when their extended form type equals DORBEFEN_DefectGrp, the same
 * string the EnableEvent attribute names.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    class DefectGroupEventHandler : ApplicationItemEvent
    {
        public DefectGroupEventHandler()
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The string comparison is exact and case-sensitive.
            return itemEvent.FormTypeEx == "DORBEFEN_DefectGrp";
        }

    }
}
