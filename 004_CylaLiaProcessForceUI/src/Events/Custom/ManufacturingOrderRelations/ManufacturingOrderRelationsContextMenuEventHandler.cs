using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Binds this handler to the context menu of the form type "DORBEFEN_MORRel"; instance members are
    /// traced by the Log aspect.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Instance)]
    internal class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty override: no action before a menu click, and BubbleEvent is never changed.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
