/*
 * Item event handler for the inspector group form whose only logic is returning true for events
 * whose FormTypeEx equals FormID.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Localization.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent(FormID)]
    class InspectorGroupEventHandler : ApplicationItemEvent
    {
        private const string FormID = "DORBEFEN_InspectorGrp";

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // This is an exact, case-sensitive string comparison against FormID.
            return itemEvent.FormTypeEx == FormID;
        }
    }
}
