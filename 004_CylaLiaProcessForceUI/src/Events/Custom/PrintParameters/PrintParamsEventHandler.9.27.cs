/*
 * Overrides five after-event callbacks of ApplicationItemEvent from the SAPbouiCOM event layer,
 * each with an empty body, so resize, key-down, menu-highlight, print and print-data events finish
 * without doing anything.
 */
using System.Xml.Serialization;

using System.Collections.Concurrent;

using CylaLia.Core.Application;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UDO;
using CylaLia.ProcessForce.Query;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// No override calls base, so any base-class handling of these five events is skipped, and
    /// FormUID and itemEvent go unread.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
	{
		#region OnResizeAfter
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		#endregion

		#region OnFormKeyDownAfter
		public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		#endregion

		#region OnFormMenuHighLightAfter
		public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		#endregion

		#region OnPrintAfter
		public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		#endregion

		#region OnPrintDataAfter
		public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		#endregion
	}
}
