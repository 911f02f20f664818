/*
 * Runs after a menu click on the form enabled for "DORBEFEN_NcmrTrans" and acts on the menu ID.
 * For menu "1282" it reloads the series combo box and writes the default series and its document
 * number into the header data source. Two custom menu IDs are passed on to NcmrTransactionHelper,
 * and the before-click hook does nothing.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Application;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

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
                var cmb = (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox);
                cmb.ValidValues.LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);

                int num = 0;
                // The helper returns the default series and sets num through the ref argument to
                // the matching document number.
                var defaultSeriesForDocument = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_NcmrTrans", ref num);

                var dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                // Only row 0 of the header data source is written, and the values are stored as
                // strings.
                dataSource.SetValue("Series", 0, defaultSeriesForDocument.ToString());
                dataSource.SetValue("DocNum", 0, num.ToString());
            }
            // The IDs are different, so at most one of these checks matches a click.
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
