/*
 * Item-event handler for the "DORBEFEN_AccQualLmt" form. It returns true only when the event's
 * form type matches that string, and does nothing else.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    class AcceptanceQualityLimitEventHandler : ApplicationItemEvent
    {
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
