/*
 * Overrides five after-events of ApplicationItemEvent (data update, delete and load, picker click,
 * grid sort), each with an empty body, so this handler does nothing for them.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	/// <summary>
	/// Internal, so only this assembly can reference it.
	/// </summary>
	internal  class PrintParamsEventHandler : ApplicationItemEvent
	{
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
		}
		public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
		}
		public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
