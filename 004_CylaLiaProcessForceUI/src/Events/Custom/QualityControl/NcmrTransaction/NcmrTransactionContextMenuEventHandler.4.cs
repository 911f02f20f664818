/*
 * Handles menu clicks after they run for DORBEFEN_NcmrTrans. Menu 1282 refills the series combo in
 * add mode and writes a default series and number into the header row. The two custom activity
 * menus are passed with the whole event to NcmrTransactionHelper. Nothing happens before a click.
 */
using CylaLia.ProcessForce.Resources;
using CylaLia.ProcessForce.UI.Extensions;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_Add);
                int series = 0;
                // The helper's return value becomes Series, and the value it writes back through
                // the ref argument, which starts at 0, becomes DocNum.
                int nextSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_NcmrTrans", ref series);
                DBDataSource dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                // Row 0 is the header record of the @DORBEFEN_ONTR data source.
                dataSource.SetValue("Series", 0, nextSeries.ToString());
                dataSource.SetValue("DocNum", 0, series.ToString());
            }

            // These are separate ifs, but a click carries one UID, so at most one branch runs.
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
