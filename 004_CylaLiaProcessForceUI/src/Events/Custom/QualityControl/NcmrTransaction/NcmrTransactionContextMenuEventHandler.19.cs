/*
 * Runs after a menu click on the DORBEFEN_NcmrTrans form and checks the menu id against three
 * values independently. For "1282" it reloads the SeriesCmb combo with add-mode series and writes
 * the default series into the @DORBEFEN_ONTR header. The two custom menu ids are handed to
 * NcmrTransactionHelper, which creates an activity or shows related ones.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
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
                var s = (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox);
                s.ValidValues.LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);
                int errNo = 0;
                // errNo is passed by reference and receives a value from the helper. The returned
                // series number is written as text into row 0 of the header data source.
                int defaultSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_NcmrTrans", ref errNo);


                var dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                dbDataSource.SetValue("Series", 0, defaultSeries.ToString());
                dbDataSource.SetValue("DocNum", 0, errNo.ToString());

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
