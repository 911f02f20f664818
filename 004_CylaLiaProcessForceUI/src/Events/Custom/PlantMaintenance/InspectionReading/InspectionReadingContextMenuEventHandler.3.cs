/*
 * Refreshes the SeriesCmb combo on DORBEFEN_InspRead forms when a context menu is clicked. Before
 * menu "1281" it loads the series in view mode. After menu "1282" it loads them in add mode and
 * writes the default series and its DocNum into the @DORBEFEN_OIRD data source. Both handlers
 * freeze the form while the combo is touched, release each COM wrapper, then unfreeze. The form
 * itself is released in the outermost finally, so it is released even for menu IDs neither handler
 * acts on.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.DI.Database.Properties;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// Runs only for forms of type DORBEFEN_InspRead; the handler loads the series combo for find and
    /// add, and every COM object it takes is released in a finally.
    /// </summary>
    [EnableEvent("DORBEFEN_InspRead")]
    internal class InspectionReadingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Acts in the Before phase and only for menu "1281"; BubbleEvent is never assigned, so the
        /// menu action is not cancelled here.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "1281")
                {
                    try
                    {
                        // Freezing holds off repainting while the valid values are replaced; the
                        // enclosing finally unfreezes even when getting an item or loading the
                        // series throws.
                        form.Freeze(true);
                        SAPbouiCOM.Items items = form.Items;
                        SAPbouiCOM.Item seriesItem = items.Item("SeriesCmb");
                        SAPbouiCOM.ComboBox seriesCombo = seriesItem.Specific as SAPbouiCOM.ComboBox;
                        SAPbouiCOM.ValidValues validValues = seriesCombo.ValidValues;
                        try
                        {
                            // Replaces the combo's valid values with the series of object
                            // DORBEFEN_InspRead in view mode.
                            validValues.LoadSeries("DORBEFEN_InspRead", SAPbouiCOM.BoSeriesMode.sf_View);
                        }
                        finally
                        {
                            // Wrappers are released in reverse of the order they were obtained,
                            // each from the one before it.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesCombo);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesItem);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Acts in the After phase, once the menu action has run, and only for menu "1282"; unlike
        /// the Before handler it also writes values into the form's data.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    try
                    {
                        form.Freeze(true);
                        SAPbouiCOM.Items items = form.Items;
                        SAPbouiCOM.Item seriesItem = items.Item("SeriesCmb");
                        SAPbouiCOM.ComboBox seriesCombo = seriesItem.Specific as SAPbouiCOM.ComboBox;
                        SAPbouiCOM.ValidValues validValues = seriesCombo.ValidValues;
                        SAPbouiCOM.DataSource dataSource = form.DataSources;
                        SAPbouiCOM.DBDataSources dbDataSources = dataSource.DBDataSources;
                        SAPbouiCOM.DBDataSource dbDataSource = dbDataSources.Item("@DORBEFEN_OIRD");
                        try
                        {
                            validValues.LoadSeries("DORBEFEN_InspRead", SAPbouiCOM.BoSeriesMode.sf_Add);
                            // docNum is filled through the ref argument alongside the returned
                            // series; it starts at 0, so "0" is written if the helper leaves it
                            // unchanged.
                            int docNum = 0;
                            int series = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(""), "DORBEFEN_InspRead", ref docNum);
                            // Offset 0 is the current header record; SetValue takes text, so a
                            // series of 12 is written as "12".
                            dbDataSource.SetValue("Series", 0, series.ToString());
                            dbDataSource.SetValue("DocNum", 0, docNum.ToString());
                        }
                        finally
                        {
                            // The data-source wrappers go first, then the combo wrappers, each in
                            // reverse of how it was obtained.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSource);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesCombo);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(seriesItem);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
