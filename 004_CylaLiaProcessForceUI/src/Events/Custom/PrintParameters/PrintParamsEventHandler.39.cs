/*
 * Overrides five before-stage item callbacks of ApplicationItemEvent with empty bodies that never
 * call the base, so these events run no code of this handler's own.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	internal class PrintParamsEventHandler : ApplicationItemEvent
	{

		public PrintParamsEventHandler()
		{
		}

		/// <summary>
		/// PostSharp's LogException aspect logs exceptions that leave the method; the same
		/// attribute is on each override below.
		/// </summary>
		[LogException]
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[LogException]
		public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[LogException]
		public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[LogException]
		public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[LogException]
		public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
