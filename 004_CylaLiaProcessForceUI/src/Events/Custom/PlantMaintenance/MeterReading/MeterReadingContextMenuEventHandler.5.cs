/*
 * Sets up the series for the meter reading form when two context menu commands are used. Before
 * menu "1281" runs, the "SeriesCmb" combo is refilled in view mode. After menu "1282" has run, the
 * combo is refilled in add mode. Row 0 of "@DORBEFEN_OMRD" then gets the default series and the
 * number returned with it. The form stays frozen while the combo and data source change, and
 * nested finally blocks release every COM wrapper even if a step throws.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The form is released in the outer finally for every menu UID, including the ones the
            // switch ignores.
            var form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "1281":
                        {
                            try
                            {
                                // The form is frozen first so the combo refill is not redrawn step
                                // by step. The inner finally unfreezes it even when loading the
                                // series fails.
                                form.Freeze(true);
                                var items = form.Items;
                                var serie = items.Item("SeriesCmb");
                                var serieSpecific = serie.Specific as ComboBox;
                                var validValues = serieSpecific.ValidValues;
                                try
                                {
                                    // The same object code is loaded with sf_View here and with
                                    // sf_Add after menu "1282". The combo's list therefore depends
                                    // on which of the two menus was used last.
                                    validValues.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_View);
                                }
                                finally
                                {
                                    // Each wrapper from the chain form.Items → Item → Specific →
                                    // ValidValues is a separate COM reference. They are released
                                    // in reverse order of acquisition.
                                    validValues.ReleaseComObject();
                                    serieSpecific.ReleaseComObject();
                                    serie.ReleaseComObject();
                                    items.ReleaseComObject();
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;
                        }
                }
            }
            finally
            {
                form.ReleaseComObject();
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This runs only after the menu action has completed, so the values written below are
            // not replaced by that action.
            Form form = menuEvent.CurrentForm;

            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "1282":
                        {
                            try
                            {
                                form.Freeze(true);

                                var items = form.Items;
                                var serie = items.Item("SeriesCmb");
                                var serieSpecific = serie.Specific as ComboBox;
                                var validValues = serieSpecific.ValidValues;
                                var dataSource = form.DataSources;
                                var dataSources = dataSource.DBDataSources;
                                var dbDS = dataSources.Item("@DORBEFEN_OMRD");
                                try
                                {
                                    // The combo is loaded before the data source is set, so the
                                    // series written next is among its entries.
                                    validValues.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_Add);
                                    int seriesId = 0;
                                    // The helper returns the default series and fills seriesId
                                    // through the ref argument. If the helper leaves seriesId
                                    // unchanged, DocNum is written as "0".
                                    int defaultSeriesForDocument = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(""), "DORBEFEN_MeterRead", ref seriesId);
                                    // SetValue takes strings, so both integers are converted. Row
                                    // 0 is the only row written.
                                    dbDS.SetValue("Series", 0, defaultSeriesForDocument.ToString());
                                    dbDS.SetValue("DocNum", 0, seriesId.ToString());
                                }
                                finally
                                {
                                    // The data source chain is released before the combo chain.
                                    // Each chain is released from its last-obtained object back to
                                    // the collection it came from.
                                    dbDS.ReleaseComObject();
                                    dataSources.ReleaseComObject();
                                    dataSource.ReleaseComObject();
                                    validValues.ReleaseComObject();
                                    serieSpecific.ReleaseComObject();
                                    serie.ReleaseComObject();
                                    items.ReleaseComObject();
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }

                            break;
                        }
                }
            }
            finally
            {
                form.ReleaseComObject();
            }
        }
    }
}
