/*
 * Reacts after menu clicks on DORBEFEN_NcmrTrans forms; nothing runs before the click. One menu ID
 * refills the document series, and two custom IDs hand the event to NcmrTransactionHelper for
 * activity handling.
 */
using CylaLia.bSAPWrapper;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction {
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent{
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent) {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent) {
            if (menuEvent.MenuUID == "1282") {
                (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_Add);

                int seriesIndex = 0;
                // For menu 1282, the series combo is reloaded for add mode. The default series and
                // the number returned through seriesIndex are then written to row 0 of the header
                // data source, so the form shows both.
                int selectedSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_NcmrTrans", ref seriesIndex);

                DBDataSource dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                dbDataSource.SetValue("Series", 0, selectedSeries.ToString());
                dbDataSource.SetValue("DocNum", 0, seriesIndex.ToString());
            }

            if (menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity") {
                NcmrTransactionHelper.HandleNewActivity(menuEvent);
            }

            if (menuEvent.MenuUID == "DORBEFEN_NcmrTransRelatedActivities") {
                NcmrTransactionHelper.HandleRelatedActivity(menuEvent);
            }
        }
    }
}
