/*
 * Handles menu clicks on the NCMR transaction form after they run, and does nothing before them.
 * Menu 1282 fills the series combo and writes a default series and document number into the header
 * data source. The two custom menu ids hand the event to NcmrTransactionHelper to create or list
 * activities.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
  using CylaLia.Core.Connection;
  using CylaLia.Core.DI.Tools;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;

  [
    EnableEvent("DORBEFEN_NcmrTrans")
    ]
  internal class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
  {

    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      // Other menu ids fall through every branch and are ignored.
      if (menuEvent.MenuUID == "1282")
      {
        // Load ncmr series
        (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);
        // docNum starts at 0 and is filled through ref by GetDefaultSeriesForDocument. If the
        // helper leaves it as it is, 0 is written as DocNum.
        var docNum = 0;
        var series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_NcmrTrans", ref docNum);
        var dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
        // Both values go to row 0 of @DORBEFEN_ONTR as strings, since SetValue takes text.
        dataSource.SetValue("Series", 0, series.ToString());
        dataSource.SetValue("DocNum", 0, docNum.ToString());
      }
      else if (menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity")
      {
        NcmrTransactionHelper.HandleNewActivity(menuEvent);
      }
      else if (menuEvent.MenuUID == "DORBEFEN_NcmrTransRelatedActivities")
      {
        NcmrTransactionHelper.HandleRelatedActivity(menuEvent);
      }
    }
  }
}
