/*
 * Refreshes the series combo box on the inspection reading form when the Find or Add menu is used.
 * Before Find, it reloads the combo's valid values in view mode. After Add, it reloads them in add
 * mode and writes the default series and its document number into the form's header data source.
 * Each handler freezes the form during these changes and releases the COM objects it obtains,
 * releasing the form itself last in its outer finally.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form currentForm = null;
            try
            {
                currentForm = menuEvent.CurrentForm;

                // Only Find is handled before the click; any other menu ID skips straight to
                // releasing the form.
                if (menuEvent.MenuUID == "1281")//Find
                {
                    try
                    {
                        // Freezing stops redraws while the combo is repopulated, and the finally
                        // below unfreezes the form even if LoadSeries throws.
                        currentForm.Freeze(true);
                        var items = currentForm.Items;
                        var seriesCombo = items.Item("SeriesCmb");
                        var seriesComboSpecific = seriesCombo.Specific as ComboBox;
                        var validValues = seriesComboSpecific.ValidValues;
                        try
                        {
                            // View mode loads the series list used when searching for existing
                            // documents.
                            validValues.LoadSeries("DORBEFEN_InspectionRead", BoSeriesMode.sf_View);
                        }
                        finally
                        {
                            // Objects are released in reverse order of acquisition, children
                            // before the collections they came from.
                            Memory.ReleaseComObject(validValues);
                            Memory.ReleaseComObject(seriesComboSpecific);
                            Memory.ReleaseComObject(seriesCombo);
                            Memory.ReleaseComObject(items);
                        }
                    }finally { currentForm.Freeze(false); }
                }                
            }
            finally
            {
                Memory.ReleaseComObject(currentForm);
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form currentForm = null;
            try
            {
                currentForm = menuEvent.CurrentForm;

                // Add is handled in the after-event, so the defaults below are written once the
                // menu action has run.
                if (menuEvent.MenuUID == "1282")//Add
                {
                    try
                    {
                        currentForm.Freeze(true);
                        var items = currentForm.Items;
                        var seriesCombo = items.Item("SeriesCmb");
                        var seriesComboSpecific = seriesCombo.Specific as ComboBox;
                        var validValues = seriesComboSpecific.ValidValues;
                        var dataSource = currentForm.DataSources;
                        var dbDataSources = dataSource.DBDataSources;
                        var dbDataSource = dbDataSources.Item("@DORBEFEN_OIRD");
                        try
                        {
                            validValues.LoadSeries("DORBEFEN_InspectionRead", BoSeriesMode.sf_Add);

                            // serie is filled through the ref argument and stored as DocNum, while
                            // the return value is stored as Series.
                            var serie = 0;
                            var series = DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(""), "DORBEFEN_InspectionRead", ref serie);
                            // Row offset 0 is the single header row of @DORBEFEN_OIRD.
                            dbDataSource.SetValue("Series", 0, series.ToString());
                            dbDataSource.SetValue("DocNum", 0, serie.ToString());
                        }
                        finally
                        {
                            // The data source chain is released before the combo chain, and the
                            // form is released only in the outer finally.
                            Memory.ReleaseComObject(dbDataSource);
                            Memory.ReleaseComObject(dbDataSources);
                            Memory.ReleaseComObject(dataSource);
                            Memory.ReleaseComObject(validValues);
                            Memory.ReleaseComObject(seriesComboSpecific);
                            Memory.ReleaseComObject(seriesCombo);
                            Memory.ReleaseComObject(items);
                        }
                    }
                    finally { currentForm.Freeze(false); }
                }
            }
            finally
            {
                Memory.ReleaseComObject(currentForm);
            }
        }
    }
}
