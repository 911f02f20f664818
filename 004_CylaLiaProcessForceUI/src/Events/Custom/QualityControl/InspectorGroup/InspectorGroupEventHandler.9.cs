/*
 * Handles item events for the inspector group form, accepting an event only when its extended form
 * type names that form; logging wraps public instance members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    [Log(AttributeExclude = false, AttributeTargetMemberAttributes = MulticastAttributes.Public, AttributeTargetTypeAttributes = MulticastAttributes.Public | MulticastAttributes.Instance)]
    internal class InspectorGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Gives true only on an exact, case-sensitive match of FormTypeEx, and false for events
        /// from any other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
