/*
 * Claims an item event only when its FormTypeEx is DORBEFEN_ComplaintGrp, and declines every other
 * form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
	[EnableEvent("DORBEFEN_ComplaintGrp")]
	internal class ComplaintGroupEventHandler : ApplicationItemEvent
	{
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return (itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp");
		}
	}
}
