/*
 * Handles context menu clicks on forms for the DORBEFEN_MeterRead object by filling the SeriesCmb
 * combo box with that object's document series. Before menu 1281 runs, it loads the series in view
 * mode. After menu 1282 runs, it loads them in add mode and writes the default series and document
 * number into row 0 of the @DORBEFEN_OMRD data source. Each handler freezes the form during the
 * change and releases the COM objects it obtained in finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    [Trace]
    internal class MeterReadingContextMenuEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // These are declared before the try blocks so the finally blocks can release whatever
            // was obtained, even when a later step throws.
            Form form = null; Items items = null; Item item = null; ComboBox cBox = null; ValidValues validValue = null;
            try
            {
                form = menuEvent.CurrentForm;
                if (menuEvent.MenuUID == "1281")
                {
                    try
                    {
                        // Freezing holds off redraws while the combo box is refilled, and the
                        // inner finally unfreezes the form even if LoadSeries throws.
                        form.Freeze(true);

                        items = form.Items;
                        item = items.Item("SeriesCmb");
                        cBox = item.Specific as ComboBox;
                        validValue = cBox.ValidValues;
                        validValue.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_View);

                    }
                    finally
                    {
                        form.Freeze(false);

                        // Child objects are released before their parents. The form is released in
                        // the outer finally because it is fetched before the MenuUID check.
                        Memory.ReleaseComObject(validValue);
                        Memory.ReleaseComObject(cBox);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = null; Items items = null; Item item = null; ComboBox cBox = null; ValidValues validValue = null;
            DataSource dataSources = null;
            DBDataSources dbDataSources = null;
            DBDataSource jobCardSource = null;
            try
            {
                form = menuEvent.CurrentForm;
                if (menuEvent.MenuUID == "1282")
                {
                    try
                    {
                        form.Freeze(true);
                        items = form.Items;
                        item = items.Item("SeriesCmb");
                        cBox = item.Specific as ComboBox;
                        validValue = cBox.ValidValues;

                        dataSources = form.DataSources;
                        dbDataSources = dataSources.DBDataSources;
                        jobCardSource = dbDataSources.Item("@DORBEFEN_OMRD");

                        validValue.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_Add);

                        // This is passed by ref so the helper can return the document number
                        // alongside the series. It stays 0 if the helper leaves it unchanged.
                        int defaultDocNum = 0;

                        var defaultSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), "DORBEFEN_MeterRead", ref defaultDocNum);

                        // SetValue takes strings, so both numbers are converted before being
                        // written at offset 0.
                        jobCardSource.SetValue("Series", 0, defaultSeries.ToString());
                        jobCardSource.SetValue("DocNum", 0, defaultDocNum.ToString());
                    }
                    finally
                    {
                        form.Freeze(false);

                        Memory.ReleaseComObject(jobCardSource);
                        Memory.ReleaseComObject(dbDataSources);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(validValue);
                        Memory.ReleaseComObject(cBox);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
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
