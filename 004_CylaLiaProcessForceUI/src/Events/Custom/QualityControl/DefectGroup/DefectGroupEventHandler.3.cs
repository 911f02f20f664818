/*
 * Item-event handler that reports whether an incoming event belongs to the defect-group custom
 * form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Events;
using PostSharp.Patterns.Diagnostics;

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
            // Only an exact match returns true, and this literal repeats the attribute value, so
            // changing one without the other makes them disagree.
            return itemEvent.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
