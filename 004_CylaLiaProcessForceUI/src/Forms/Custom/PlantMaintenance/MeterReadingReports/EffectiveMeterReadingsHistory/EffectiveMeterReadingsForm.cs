/*
 * Sets up a SAP Business One form that shows the effective meter reading history for one
 * maintainable item and meter type. During initialization the form is frozen, the combo boxes and
 * matrix columns get their valid values, and then any item code and meter type a caller left in
 * the static External fields are copied into user data sources and the history is loaded.
 * LoadEfectiveMeterReadingsHistory runs a resource query, fills the ReadHisDt data table row by
 * row, formats times and quantities as text and binds the matrix to the table. COM objects taken
 * from the form are released in finally blocks.
 */
using System;
using CylaLia.Core.Application;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.WinForms.UiHelpers;
using CylaLia.ProcessForce.UI.Base.Setup.ResourceImplementer.Implementations;
using CylaLia.ProcessForce.UI.Base.Setup.ResourceImplementer.Interfaces;
using CylaLia.ProcessForce.UI.Base.Setup.ResourceImplementer.StaticTable;
using PostSharp.Patterns.Model;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory
{
    [LogDisableAspect(MethodPart.Entry)]
    [LogDisableAspect(MethodPart.Success)]
    [LogDisableAspect(MethodPart.ExecutionTime)]
    [LoadForm("DORBEFEN_EfMetReads", "UI/Forms/Custom/PlantMaintenance/MeterReadingReports/EffectiveMeterReadingsHistory/EffectiveMeterReadingsForm.xml", new string[] { "DORBEFEN_EfMetReads" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.ProcessForce)]
    internal class EffectiveMeterReadingsForm : AbstractFormInitializer
    {
        // Static handoff values that a caller sets before the form opens. SetExternalData reads
        // and then clears them, so they apply to one opening only, and they are shared by every
        // instance.
        internal static string ExternalMiCode = "";
        internal static string ExternalMeterType = "";

        public EffectiveMeterReadingsForm(Application application) : base(application)
        {
        }

        // Freezing stops redraws while items are set up. The finally block shows and unfreezes the
        // form even when setup throws, so an error is reported through ExceptionHandler and still
        // leaves a visible form.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Valid values are added before SetExternalData may load rows into the matrix.
                SetComboBoxes(form);
                SetExternalData(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Each block fetches an item, configures it and releases its own COM references in a
        // nested finally. The shared Items collection is released only at the end.
        private void SetComboBoxes(Form form)
        {
            Items items = form.Items;
            try
            {
                Item cItem = items.Item("MetTypeCmb");
                ComboBox combo = cItem.Specific as ComboBox;
                try
                {
                    // With description-only expansion the combo displays the description rather
                    // than the stored code.
                    combo.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(combo);
                    Memory.ReleaseComObject(cItem);
                }

                // Each unit pair becomes one valid value, with the key converted to text as the
                // code and the value as the description. For example, a key of 3 is stored as "3".
                var typesOfUnitMeasure = MaintainableItemForm.GetUnitsOfMeasure();

                cItem = items.Item("MtrUntCmb");
                combo = cItem.Specific;
                ValidValues validValues = combo.ValidValues;
                try
                {
                    foreach (var unit in typesOfUnitMeasure)
                    {
                        validValues.Add(unit.Key.ToString(), unit.Value);
                    }
                    combo.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(combo);
                    Memory.ReleaseComObject(cItem);
                }

                // The same unit list is added to the matrix MeterUnit column so that its cells can
                // display unit descriptions.
                cItem = items.Item("ReadHisMtx");
                Matrix mtx = cItem.Specific as Matrix;
                SAPbouiCOM.Columns columns = mtx.Columns;
                Column column = columns.Item("MeterUnit");
                validValues = column.ValidValues;
                try
                {
                    foreach (var unit in typesOfUnitMeasure)
                    {
                        validValues.Add(unit.Key.ToString(), unit.Value);
                    }
                    column.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(column);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(cItem);
                }

                // The matrix item is fetched again because the references from the previous block
                // have already been released.
                cItem = items.Item("ReadHisMtx");
                mtx = cItem.Specific as Matrix;
                columns = mtx.Columns;
                column = columns.Item("EntryType");
                validValues = column.ValidValues;
                try
                {
                    // EntryType cells store R or D, and the description-only setting displays them
                    // as Reading or Difference.
                    validValues.Add("R","Reading");
                    validValues.Add("D","Difference");
                    column.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(column);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(cItem);
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // The static values are copied and cleared before anything else, so a later opening
        // without new values cannot reuse them. A blank item code returns without touching the
        // data sources.
        private void SetExternalData(Form form)
        {
            var miCode = ExternalMiCode;
            var mtType = ExternalMeterType;
            ExternalMiCode = ExternalMeterType = "";
            // Only the item code is checked here. A blank meter type still reaches the loader,
            // which then skips the query because it requires both values.
            if (string.IsNullOrWhiteSpace(miCode)) return;
            DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource dsMiCode = userDataSources.Item("MiCode");
            UserDataSource dsMtType = userDataSources.Item("MeterType");
            UserDataSource dsMtrUnt = userDataSources.Item("MeterUnit");
            try
            {
                dsMiCode.ValueEx = miCode;
                dsMtType.ValueEx = mtType;
                // The meter unit is derived from the meter type just written to the data source.
                dsMtrUnt.ValueEx = GetMeterUnit(dsMtType.ValueEx);
                LoadEfectiveMeterReadingsHistory(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The references are released in the reverse order of their acquisition.
                Memory.ReleaseComObject(new object[] { dsMtrUnt, dsMtType, dsMiCode, userDataSources, dataSource });
            }
        }

        // Passes the table @DORBEFEN_OEMT, the column U_MeterUnit and the key column Code with the
        // meter type to ExecuteSimpleQuery and returns its string result.
        internal static string GetMeterUnit(string meterType) => QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OEMT", "U_MeterUnit", "Code", meterType);

        // Rebuilds the ReadHisDt table from the MiCode and MeterType user data sources and rebinds
        // the matrix. It is static and reads its criteria only from the form, so it needs just the
        // form object.
        internal static void LoadEfectiveMeterReadingsHistory(Form form)
        {
            form.Freeze(true);
            Items items = form.Items;

            Item iMtx = items.Item("ReadHisMtx");
            Matrix mtx = iMtx.Specific as Matrix;
            DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            DataTable dt = dataTables.Item("ReadHisDt");
            DataRows dataRows = dt.Rows;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource miCode = userDataSources.Item("MiCode");
            UserDataSource meterType = userDataSources.Item("MeterType");
            try
            {
                // Clearing first makes a reload replace the rows rather than append to them. It
                // also leaves an empty table when either criterion is blank.
                dataRows.Clear();
                if(!string.IsNullOrWhiteSpace(miCode.ValueEx) && !string.IsNullOrWhiteSpace(meterType.ValueEx))
                {
                    // Single quotes are doubled so that the values stay inside the query's string
                    // literals. For example, A'1 becomes A''1.
                    QueryManager q = new QueryManager()
                    {
                        CommandText = string.Format(MeterReadingResources.GetEffectiveMeterReadingHistory, miCode.ValueEx.Replace("'", "''"), meterType.ValueEx.Replace("'", "''"))
                    };
                    // The using declaration disposes the record set when the try block ends.
                    using var recordSet = q.Execute();
                    var count = recordSet.RecordCount;
                    // Table rows are indexed from 0, while RowNo shows i+1, so the first record
                    // reads 1.
                    for (var i = 0; i < count; i++)
                    {
                        dt.Rows.Add();
                        dt.SetValue("RowNo", i, i+1);

                        dt.SetValue("Date", i, recordSet.Fields.Item("Date").Value);
                        // Time is treated as hours times 100 plus minutes, and the minutes are
                        // padded to two digits. For example, 930 gives "9:30" and 1405 gives
                        // "14:05".
                        int time = recordSet.Fields.Item("Time").Value;
                        dt.SetValue("Time", i, $"{time/100}:{(time%100):00}");

                        dt.SetValue("EntryType", i, recordSet.Fields.Item("EntryType").Value);
                        // Quantities are written as text with three decimals. For example, 12.5
                        // becomes "12.500".
                        dt.SetValue("LastReading", i, $"{recordSet.Fields.Item("LastReading").Value:0.000}");
                        dt.SetValue("Reading", i, $"{recordSet.Fields.Item("Reading").Value:0.000}");
                        dt.SetValue("CalculatedReading", i, $"{recordSet.Fields.Item("CalculatedReading").Value:0.000}");
                        dt.SetValue("DerivedReading", i, $"{recordSet.Fields.Item("DerivedReading").Value:0.000}");
                        dt.SetValue("MeterUnit", i, recordSet.Fields.Item("MeterUnit").Value);
                        dt.SetValue("TotalUsage", i, $"{recordSet.Fields.Item("TotalUsage").Value:0.000}");
                        dt.SetValue("UsageSinceInstall", i, $"{recordSet.Fields.Item("UsageSinceInstall").Value:0.000}");
                        dt.SetValue("DocEntry", i, recordSet.Fields.Item("DocEntry").Value);
                        dt.SetValue("Status", i, recordSet.Fields.Item("Status").Value);
                        dt.SetValue("MoDocEntry", i, recordSet.Fields.Item("MoDocEntry").Value);
                        dt.SetValue("MoDocNum", i, recordSet.Fields.Item("MoDocNum").Value);
                        dt.SetValue("PhysicalMICode", i, recordSet.Fields.Item("PhysicalMICode").Value);
                        dt.SetValue("Inherited", i, recordSet.Fields.Item("Inherited").Value);
                        dt.SetValue("IsCorrection", i, recordSet.Fields.Item("IsCorrection").Value);
                        dt.SetValue("Remarks", i, recordSet.Fields.Item("Remarks").Value);
                        dt.SetValue("NumberTurnsOver", i, recordSet.Fields.Item("NumberTurnsOver").Value);

                        // Advancing after each row keeps record i aligned with table row i.
                        recordSet.MoveNext();
                    }
                }

                // The matrix is reloaded even when no rows were added, so earlier results
                // disappear from the screen.
                mtx.LoadFromDataSourceEx(flg: true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(meterType);
                Memory.ReleaseComObject(miCode);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(iMtx);
                Memory.ReleaseComObject(items);
                // Unfreezing last lets the form redraw once after binding. Because it sits in the
                // finally block, an error cannot leave the form frozen.
                form.Freeze(false);
            }
        }


        // These nested classes group the form's controls, data sources and choose-from-lists, and
        // none of them declares members.
        internal class Controls
        {
            internal class Header
            {
            }

            internal class MeterReadingHistoryMatrix
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
            }

            internal class DataTables
            {
                internal class MeterReadingHistory
                {
                    internal class Columns
                    {
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header
            {
            }
        }

        // Sets both handoff fields to empty strings, the same values their initializers give.
        static EffectiveMeterReadingsForm()
        {
            ExternalMiCode = "";
            ExternalMeterType = "";
        }
    }
}
