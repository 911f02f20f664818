/*
 * Reloads the series combo on the DORBEFEN_MeterRead form around two context-menu commands. Before
 * menu 1281 runs, the combo is filled with view-mode series. After menu 1282 runs, it is filled
 * with add-mode series, and the header data source gets a default series and document number. Both
 * handlers freeze the form while they change it and release every COM object they obtained, the
 * inner ones before the form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// The same identifier is passed to LoadSeries and to the default-series lookup below, so all
    /// three refer to one document type.
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// This runs before the menu action, so the combo list is replaced while the current record
        /// is still shown. Any other menu ID skips the block and only releases the form.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "1281")
                {
                    try
                    {
                        // Freezing stops redraws during the combo change. The inner finally
                        // unfreezes the form even if the lookup of SeriesCmb or LoadSeries throws.
                        form.Freeze(true);
                        var items = form.Items;
                        var serieCombo = items.Item("SeriesCmb");
                        ComboBox seriesCmb = serieCombo.Specific as ComboBox;
                        var validValues = seriesCmb.ValidValues;
                        try
                        {
                            validValues.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_View);
                        }
                        finally
                        {
                            // Objects are released in reverse order of acquisition, ending with
                            // the item collection.
                            Memory.ReleaseComObject(validValues);
                            Memory.ReleaseComObject(seriesCmb);
                            Memory.ReleaseComObject(serieCombo);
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

        /// <summary>
        /// This runs after the menu action has been handled, unlike OnMenuClickBefore.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                // Add mode: the combo is refilled with only the series valid for new documents,
                // then row 0 of @DORBEFEN_OMRD gets the default series and its next number. This runs
                // after the mode switch, so the values land on the new blank record.
                if (menuEvent.MenuUID == "1282")
                {
                    try
                    {
                        form.Freeze(true);
                        var items = form.Items;
                        var serieCombo = items.Item("SeriesCmb");
                        ComboBox seriesCmb = serieCombo.Specific as ComboBox;
                        var validValues = seriesCmb.ValidValues;
                        var dataSources = form.DataSources;
                        var dbdataSources = dataSources.DBDataSources;
                        var operationDoc = dbdataSources.Item("@DORBEFEN_OMRD");
                        try
                        {
                            validValues.LoadSeries("DORBEFEN_MeterRead", BoSeriesMode.sf_Add);
                            // This starts at 0 and is passed by ref, so the helper can return the
                            // next number alongside the series it returns.
                            var defaultDocNum = 0;
                            var defaultSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), "DORBEFEN_MeterRead", ref defaultDocNum);
                            // Both values are written as strings into row 0.
                            operationDoc.SetValue("Series", 0, defaultSeries.ToString());
                            operationDoc.SetValue("DocNum", 0, defaultDocNum.ToString());
                        }
                        finally
                        {
                            // The data-source chain is released innermost first, then the combo
                            // objects, in reverse order of acquisition.
                            Memory.ReleaseComObject(operationDoc);
                            Memory.ReleaseComObject(dbdataSources);
                            Memory.ReleaseComObject(dataSources);
                            Memory.ReleaseComObject(validValues);
                            Memory.ReleaseComObject(seriesCmb);
                            Memory.ReleaseComObject(serieCombo);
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
                // The form is released on every path, including menu IDs this handler ignores and
                // exceptions from the inner blocks.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
