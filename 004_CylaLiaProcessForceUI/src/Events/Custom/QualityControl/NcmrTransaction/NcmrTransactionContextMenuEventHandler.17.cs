/*
 * After a menu click on the DORBEFEN_NcmrTrans form, this handler reacts to three menu IDs. For
 * 1282 it reloads the series combo for add mode and writes the default series and its next number
 * into the form's data source. The two custom activity menus are passed on to
 * NcmrTransactionHelper. The before-click hook does nothing.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;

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
                (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_Add);
                var nextNo = 0;
                // GetDefaultSeriesForDocument returns the series and fills nextNo by reference, so
                // nextNo starts at 0 only to be a valid ref argument.
                var defaultSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_NcmrTrans", ref nextNo);
                var dbSrc = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                // Both values go into row 0 of @DORBEFEN_ONTR, so the form shows the default
                // series and the matching DocNum.
                dbSrc.SetValue("Series", 0, defaultSeries.ToString());
                dbSrc.SetValue("DocNum", 0, nextNo.ToString());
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
