/*
 * Handles menu clicks on the form registered as "DORBEFEN_NcmrTrans" after the base handling has
 * run. Menu "1282" reloads the series combo for add mode and writes a default series and number
 * into the header data source. The two custom menu IDs are passed to the helper to create or list
 * activities.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

			if (menuEvent.MenuUID == "1282")
			{
				(menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);
				int series = 0;
				// The returned value is stored as Series, while the number filled through the ref
				// argument becomes DocNum.
				int defaultSeriesForDocument = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_NcmrTrans", ref series);
				SAPbouiCOM.DBDataSource dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
				dbDataSource.SetValue("Series", 0, defaultSeriesForDocument.ToString());
				dbDataSource.SetValue("DocNum", 0, series.ToString());
			}

			if (menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity")
			{
				NcmrTransactionHelper.HandleNewActivity(menuEvent);
			}
			if (menuEvent.MenuUID == "DORBEFEN_NcmrTransRelatedActivities")
			{
				NcmrTransactionHelper.HandleRelatedActivity(menuEvent);
			}
		}
	}
}
