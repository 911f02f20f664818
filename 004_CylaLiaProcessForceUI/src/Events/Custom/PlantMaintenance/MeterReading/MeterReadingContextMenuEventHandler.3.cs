/*
 * Keeps the series combo box of the "DORBEFEN_MeterRead" form in step with menu actions. Before
 * menu "1281" runs, the combo's valid values are reloaded in view mode. After menu "1282" runs,
 * they are reloaded in add mode, and the header data source gets the default series and its
 * document number. Both handlers freeze the form during the change and pass every COM object they
 * obtain to Memory.ReleaseComObject inside finally blocks, so an exception still unfreezes the
 * form and releases them.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// The same key is passed to LoadSeries and GetDefaultSeriesForDocument below.
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "1281")
                {
                    try
                    {
                        // Freezing holds back redraw while the combo is refilled; the matching
                        // Freeze(false) sits in a finally block, so a failed load never leaves the
                        // form frozen.
                        form.Freeze(true);

                        var items = form.Items;
                        var comboBoxItem = items.Item("SeriesCmb");

                        var comboBox = comboBoxItem.Specific as ComboBox;
                        var validValues = comboBox.ValidValues;
                        try
                        {
                            // This runs in the before handler, so the combo already holds
                            // view-mode series by the time the menu action completes.
                            validValues.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_View);
                        }
                        finally
                        {
                            // Objects are released in reverse order of acquisition, children
                            // before the objects they were taken from.
                            Memory.ReleaseComObject(validValues);
                            Memory.ReleaseComObject(comboBox);
                            Memory.ReleaseComObject(comboBoxItem);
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

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                // This runs in the after handler, so the menu action has already run on the form
                // before the combo and header values are rewritten.
                if (menuEvent.MenuUID == "1282")
                {
                    try
                    {
                        form.Freeze(true);

                        var items = form.Items;
                        var comboBoxItem = items.Item("SeriesCmb");

                        var comboBox = comboBoxItem.Specific as ComboBox;
                        var validValues = comboBox.ValidValues;
                        var dataSources = form.DataSources;
                        var dbDataSources = dataSources.DBDataSources;
                        var headerDataSource = dbDataSources.Item("@DORBEFEN_OMRD");
                        try
                        {
                            validValues.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_Add);

                            var docNum = 0;
                            // docNum is filled through the ref argument; for example, a returned
                            // series 12 with docNum 105 writes "12" to Series and "105" to DocNum
                            // on row 0 of @DORBEFEN_OMRD.
                            int defaultSeriesForDocument = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_MeterRead", ref docNum);
                            headerDataSource.SetValue("Series", 0, defaultSeriesForDocument.ToString());
                            headerDataSource.SetValue("DocNum", 0, docNum.ToString());
                        }
                        finally
                        {
                            // The data source chain is released before the combo chain, reversing
                            // the order in which each chain was acquired.
                            Memory.ReleaseComObject(headerDataSource);
                            Memory.ReleaseComObject(dbDataSources);
                            Memory.ReleaseComObject(dataSources);
                            Memory.ReleaseComObject(validValues);
                            Memory.ReleaseComObject(comboBox);
                            Memory.ReleaseComObject(comboBoxItem);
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
                // The form came from the event and is released last, after every object derived
                // from it.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
