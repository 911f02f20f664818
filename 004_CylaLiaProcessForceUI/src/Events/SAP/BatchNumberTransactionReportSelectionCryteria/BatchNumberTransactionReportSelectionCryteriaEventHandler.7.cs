/*
 * Keeps the form of type 46 hidden when another caller asks for it. On load, the handler reads and
 * clears the shared FormOpener.HideSelection flag and stores the choice as "Y" or "N" in the
 * form's "PF" data source; each later activation reads "PF" back to hide the form again.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
	[CylaLia.Core.UI.Attributes.EnableEvent("46")]
	[ExtremeExceptionLogger(IsSynchronized = true)]
	[ExtremeDebugLogger]
	class BatchNumberTransactionReportSelectionCryteriaEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{


		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);

			if (CylaLia.ProcessForce.API.UI.FormOpener.HideSelection)
			{
				// The flag is cleared at once, so only the next form that loads is hidden.
				CylaLia.ProcessForce.API.UI.FormOpener.HideSelection = false;
				itemEvent.CurrentForm.Visible = false;
				itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
				DisableBack = true;
			}
			else
			{
				itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
			}
		}

		public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// If "PF" cannot be read, the catch leaves visibility unchanged.
				if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
				{
					itemEvent.CurrentForm.Visible = false;
				}
			}
			catch
			{

			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormType == 46;
		}
	}
}
