/*
 * Reacts to menu clicks on the "DORBEFEN_NcmrTrans" form only after the click has run. For menu
 * "1282" it loads add-mode series into the series combo and writes the default series and its
 * number into the form's header data source. Two custom menu IDs are handed to
 * NcmrTransactionHelper.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Connection;

    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            if (menuEvent.MenuUID == "1282")
            {
                var seriesCmb = menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox;
                seriesCmb.ValidValues.LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);

                // Filled by GetDefaultSeriesForDocument through ref, then stored as DocNum.
                int seriesIndex = 0;
                var series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty),
                    "DORBEFEN_NcmrTrans", ref seriesIndex);

                // Row 0 of the "@DORBEFEN_ONTR" source is the header record the form binds to, so
                // both values are written there as strings.
                SAPbouiCOM.DBDataSource ds = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                ds.SetValue("Series", 0, series.ToString());
                ds.SetValue("DocNum", 0, seriesIndex.ToString());

            }
            // These checks are separate ifs, but a click carries one MenuUID, so at most one
            // branch runs.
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
