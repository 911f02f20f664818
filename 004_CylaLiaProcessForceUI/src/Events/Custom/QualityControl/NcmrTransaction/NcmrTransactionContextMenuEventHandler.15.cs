/*
 * Reacts to menu clicks on the DORBEFEN_NcmrTrans form once the click has been processed. For menu
 * 1282, marked Add, it loads add-mode series into the SeriesCmb combo, asks DocumentsHelper for
 * the default series and a document number, and writes both into the @DORBEFEN_ONTR data source.
 * The two custom activity menus are passed to NcmrTransactionHelper with the whole event.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    /// <summary>
    /// Runs only for the DORBEFEN_NcmrTrans form type; the same key scopes the right-click
    /// initializer.
    /// </summary>
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (menuEvent.MenuUID)
            {
                case "1282": //Add
                    // The value starts at 0 and is filled by the helper through ref; if the helper
                    // leaves it unchanged, 0 is written as DocNum.
                    int docNum = 0;
                    SAPbobsCOM.Company company = CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty);
                    (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);
                    int series = DocumentsHelper.GetDefaultSeriesForDocument(company, "DORBEFEN_NcmrTrans", ref docNum);

                    var dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                    // Only row 0 is set, so the series and number land on the form's first data
                    // source row.
                    dbDataSource.SetValue("Series", 0, series.ToString());
                    dbDataSource.SetValue("DocNum", 0, docNum.ToString());
                    break;
                case "DORBEFEN_NcmrTransCreateActivity":
                    NcmrTransactionHelper.HandleNewActivity(menuEvent);
                    break;
                case "DORBEFEN_NcmrTransRelatedActivities":
                    NcmrTransactionHelper.HandleRelatedActivity(menuEvent);
                    break;
            }
        }
    }
}
