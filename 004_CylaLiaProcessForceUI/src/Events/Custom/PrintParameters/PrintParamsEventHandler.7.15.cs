/*
 * Overrides five after-event form hooks of ApplicationItemEvent with empty bodies, so calling any
 * of them does nothing beyond the PostSharp tracing and warning-level exception logging attached
 * to each.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	using CylaLia.Core.UI.Events;
	using PostSharp.Patterns.Diagnostics;

	class PrintParamsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Trace records each call with the form UID and event filled into its message template,
		/// and LogException logs any exception at warning level.
		/// </summary>
		[LogException(LogLevel.Warning)]
		[Trace(Message = "FormUID: {FormUID}, itemEvent: {itemEvent}")]
		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[LogException(LogLevel.Warning)]
		[Trace(Message = "FormUID: {FormUID}, itemEvent: {itemEvent}")]
		public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[LogException(LogLevel.Warning)]
		[Trace(Message = "FormUID: {FormUID}, itemEvent: {itemEvent}")]
		public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[LogException(LogLevel.Warning)]
		[Trace(Message = "FormUID: {FormUID}, itemEvent: {itemEvent}")]
		public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[LogException(LogLevel.Warning)]
		[Trace(Message = "FormUID: {FormUID}, itemEvent: {itemEvent}")]
		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
