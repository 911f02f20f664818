/*
 * HandleEvent returns true only for item events whose FormTypeEx is DORBEFEN_ComplaintGrp, and
 * false for every other form, with no further handling.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    [Log]
	class ComplaintGroupEventHandler : ApplicationItemEvent
	{
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
		}
	}
}
