/*
 * Accepts item events only from forms of type DORBEFEN_AccQualLmt; the class adds no handling of
 * its own beyond this HandleEvent filter.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    class AcceptanceQualityLimitEventHandler : ApplicationItemEvent
    {
        public AcceptanceQualityLimitEventHandler() { }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
