/*
 * Tags the handler with one form type key and returns true only for item events whose FormTypeEx
 * equals that same key.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    
    [EnableEvent("DORBEFEN_DefectGrp")]
    internal class DefectGroupEventHandler : ApplicationItemEvent
    {
        public DefectGroupEventHandler() : base() { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String == compares ordinally and case-sensitively, and a null FormTypeEx yields
            // false.
            return itemEvent.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
