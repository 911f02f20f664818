/*
 * Responds to menu clicks on DORBEFEN_NcmrTrans forms. After menu "1282", it reloads the series
 * combo in add mode and writes a default series and number into the header data source. After the
 * two custom activity menus, it hands the whole event to NcmrTransactionHelper.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before a click, so every menu proceeds unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
           
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);
                int selectedSeriesId = 0;
                // The helper's return value is used as the series, and it passes a second value
                // back through selectedSeriesId, which starts at 0. That value is written below as
                // DocNum.
                var defaultSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(""), "DORBEFEN_NcmrTrans", ref selectedSeriesId);
                var dbDs = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                // Only row 0 of the header data source is set.
                dbDs.SetValue("Series", 0, defaultSeries.ToString());
                dbDs.SetValue("DocNum", 0, selectedSeriesId.ToString());
            }

            // The menu UIDs are all different, so at most one of these separate checks matches a
            // given click.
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
