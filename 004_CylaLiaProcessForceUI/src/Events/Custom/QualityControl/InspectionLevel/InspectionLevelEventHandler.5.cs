/*
 * Item events are claimed only when their form's FormTypeEx equals the string also given to the
 * EnableEvent attribute.
 */
using CylaLia.Core.DI.Data;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Interface;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
	[EnableEvent("DORBEFEN_InspectionLvl")]
	class InspectionLevelEventHandler : ApplicationItemEvent
	{
		public InspectionLevelEventHandler()
		{
		}
		/// <summary>
		/// The string comparison is exact and case-sensitive, so any other form type yields false.
		/// </summary>
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_InspectionLvl";
		}
	}
}
