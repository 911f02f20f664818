/*
 * Hides SAP form type 46 when it is opened through FormOpener with HideSelection set. On load, a
 * one-character user data source "PF" records the choice ("Y" hidden, "N" shown), and each later
 * activation reads it to keep the form hidden.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria
{
    [EnableEvent("46")]
    internal class BatchNumberTransactionReportSelectionCryteriaEventHandler : ApplicationItemEvent
    {
        [LogInfo]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
			// Added before either branch writes it.
			itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);
			if (FormOpener.HideSelection)
			{
				// Clearing the flag here means only the next form opened is hidden.
				FormOpener.HideSelection = false;
				itemEvent.CurrentForm.Visible = false;
				itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
				DisableBack = true;
			}
			else
			{
				itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
			}
        }
        [LogInfo]
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
			try
			{
				// If reading PF fails, the error is swallowed and the form's visibility is left as
				// it is.
				if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
				{
					itemEvent.CurrentForm.Visible = false;
				}
			}
			catch { }
        }
		[LogInfo]
		public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 46;
        }
    }
}
