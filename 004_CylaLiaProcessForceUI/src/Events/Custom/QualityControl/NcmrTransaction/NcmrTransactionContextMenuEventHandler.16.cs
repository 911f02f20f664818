/*
 * Handles menu clicks on forms of the type named in the attribute, acting only after the click.
 * Menu "1282" loads the series combo and writes the default series and its document number into
 * the header source. Two custom menu IDs are handed to the helper's activity methods.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionContextMenuEventHandler: ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty, so clicks pass through unchanged before the menu acts.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                ComboBox oSeriesCmb = menuEvent.CurrentForm.Items.Item(@"SeriesCmb").Specific as ComboBox;
                oSeriesCmb.ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_Add);
                int defaultSeriesNo = 0;
                // The return value is the series and the number comes back through the ref
                // argument, so DocNum stays "0" unless the helper sets it.
                int defaultSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_NcmrTrans", ref defaultSeriesNo);
                // The "@" prefix gives the table name "@DORBEFEN_ONTR".
                DBDataSource oNcmrTransSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item(@"@" + "DORBEFEN_ONTR");
                // Row 0 is the single header record of the form.
                oNcmrTransSource.SetValue("Series", 0, defaultSeries.ToString());
                oNcmrTransSource.SetValue("DocNum", 0, defaultSeriesNo.ToString());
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
