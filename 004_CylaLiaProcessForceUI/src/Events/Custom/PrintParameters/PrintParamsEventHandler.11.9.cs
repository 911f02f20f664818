/*
 * Handles item events for a print-parameters form by overriding five after-event callbacks of
 * ApplicationItemEvent, each with an empty try block whose catch rethrows, so every callback
 * returns without acting on the form or the passed event.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.Reports;
using CylaLia.ProcessForce.UI.Forms.Custom.Reports.PrintParams;
using System;
using CylaLia.Core;
using CylaLia.Core.Application;
using CylaLia.Core.Documents;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of the overrides read FormUID or change the itemEvent passed by reference.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
		#region Public Methods

		public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (Exception ex)
			{
				// A bare throw rethrows with the original stack trace intact.
				throw;
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			
			try
			{
			}
			catch (Exception ex)
			{
				throw;
			}

		}

		public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		#endregion Public Methods
	}
}
