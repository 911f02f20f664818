/*
 * Keeps the series combo box on a meter-reading form in step with the form's mode when certain
 * menu commands fire. Before menu 1281 runs, the combo is refilled with the series available in
 * view mode. After menu 1282 runs, the combo is refilled for add mode, and the header's Series and
 * DocNum are set to the default series and its next number. Both handlers freeze the form while
 * they work and release every COM object they fetch.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;

    /// <summary>
    /// The attribute carries the same object code that is passed to LoadSeries and to the
    /// default-series lookup below.
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "1281")
                {
                    try
                    {
                        // Freezing stops repainting while the combo's valid values are replaced;
                        // the finally thaws the form even if loading throws.
                        form.Freeze(true);
                        var items = form.Items;
                        var seriesCmbItem = items.Item("SeriesCmb");
                        var seriesCmb = seriesCmbItem.Specific as ComboBox;
                        var vvs = seriesCmb.ValidValues;
                        try
                        {
                            vvs.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_View);
                        }
                        finally
                        {
                            // Each COM wrapper taken from the form is released here in reverse
                            // order of fetching, so references are not left behind after each
                            // click.
                            Memory.ReleaseComObject(vvs);
                            Memory.ReleaseComObject(seriesCmb);
                            Memory.ReleaseComObject(seriesCmbItem);
                            Memory.ReleaseComObject(items);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
              // Runs for every menu UID, not only handled ones, because the form is fetched before
              // the UID check.
              Memory.ReleaseComObject(form);
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                // Handled after the click, so the values set here are applied after the menu
                // action has run.
                if (menuEvent.MenuUID == "1282")
                {
                    try
                    {
                        form.Freeze(true);
                        var items = form.Items;
                        var seriesCmbItem = items.Item("SeriesCmb");
                        var seriesCmb = seriesCmbItem.Specific as ComboBox;
                        var vvs = seriesCmb.ValidValues;
                        var dataSource = form.DataSources;
                        var dbDataSources = dataSource.DBDataSources;
                        var dbDataSource = dbDataSources.Item("@DORBEFEN_OMRD");
                        try
                        {
                            vvs.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_Add);
                            int nextNumber = 0;
                            // The helper returns the default series and writes that series' next
                            // document number into nextNumber through the ref argument.
                            var defaultSeries = DocumentsHelper.GetDefaultSeriesForDocument(Core.Connection.ConnectionHolder.GetCompany(""), "DORBEFEN_MeterRead", ref nextNumber);
                            // Both values go to row 0 of the header data source; for example,
                            // series 5 with next number 120 stores "5" and "120".
                            dbDataSource.SetValue("Series", 0, defaultSeries.ToString());
                            dbDataSource.SetValue("DocNum", 0, nextNumber.ToString());
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dbDataSource);
                            Memory.ReleaseComObject(dbDataSources);
                            Memory.ReleaseComObject(dataSource);
                            Memory.ReleaseComObject(vvs);
                            Memory.ReleaseComObject(seriesCmb);
                            Memory.ReleaseComObject(seriesCmbItem);
                            Memory.ReleaseComObject(items);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
    }
}
