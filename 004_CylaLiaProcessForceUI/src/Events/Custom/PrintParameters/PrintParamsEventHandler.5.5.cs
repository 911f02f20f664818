namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	using CylaLia.Core.UI.Events;
	using PostSharp.Patterns.Diagnostics;

	/// <summary>
	/// Print parameters ADD-hoc
	/// </summary>
	[Log(AttributePriority = 2)]
	internal class PrintParamsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Before print event
		/// </summary>
		/// <param name="FormUID">Form UID</param>
		/// <param name="itemEvent">Item Event</param>
		public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// Before print data event
		/// </summary>
		/// <param name="FormUID">Form UID</param>
		/// <param name="itemEvent">Item Event</param>
		public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// Before edit report event
		/// </summary>
		/// <param name="FormUID">Form UID</param>
		/// <param name="itemEvent">Item Event</param>
		public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// Before choose from list event
		/// </summary>
		/// <param name="FormUID">Form UID</param>
		/// <param name="itemEvent">Item Event</param>
		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// Before right click
		/// </summary>
		/// <param name="FormUID">Form UID</param>
		/// <param name="itemEvent">Item Event</param>
		public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
