/*
 * Builds and runs a read-only history screen for physical meter readings, filtered by four header
 * values: the MI code, the physical meter code, the meter type and the meter unit. InitializeForm
 * first sets the combo display modes and the fixed choices for two matrix columns. It then takes
 * the values left in the static External* fields and applies them in a fixed order, refilling each
 * dependent combo before its value is set, and finally loads the history matrix. The three Fill*
 * methods and LoadPhysicalMeterReadingsHistory are static and keep no state of their own. All
 * shared state lives in the form's user data sources, which they read both as query filters and as
 * the current selections. Each method builds SQL filter fragments from those values and passes
 * them to a resource query template.
 */
using CylaLia.Core.UI.Forms;
using System;
using SAPbouiCOM;
using System.Linq;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory
{
    /// <summary>
    /// Binds the class to the form identifier and XML layout path given here, along with the two
    /// licence types passed to the attribute.
    /// </summary>
    [LoadForm("DORBEFEN_PhMetReads", "UI/Forms/Custom/PlantMaintenance/MeterReadingReports/PhysicalMeterReadingsHistory/PhysicalMeterReadingsForm.xml", new string[] { "DORBEFEN_PhMetReads" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.OnPlannedPreventiveMaintenance)]
    internal class PhysicalMeterReadingsForm : AbstractFormInitializer
    {
        // String keys used to look up the form's user data sources and its data table through the
        // SAP UI API Item calls below.
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                    /// <summary>
                    /// The methods below pass only these Item* names to UserDataSources.Item; each
                    /// holds the same string as its plain-named twin further down.
                    /// </summary>
                    public const string ItemMiCode = "MiCode";
                    public const string ItemMeterType = "MeterType";
                    public const string ItemMeterUnit = "MeterUnit";
                    public const string ItemPhysicalMiCode = "PhMetCode";

                    public const string MiCode    = "MiCode";

                    public const string MeterType = "MeterType";

                    public const string MeterUnit = "MeterUnit";

                    public const string PhMetCode = "PhMetCode";
                }
            }

            internal class DataTables
            {
                internal class MeterReadingHistory
                {
                    /// <summary>
                    /// TableName is the key the loader uses; Identifier below holds the same
                    /// string.
                    /// </summary>
                    public const string TableName = "ReadHisDt";

                    /// <summary>
                    /// Column names of the history data table. LoadPhysicalMeterReadingsHistory
                    /// writes cells with string literals equal to these names, not with the
                    /// constants, so renaming a constant alone does not change which column the
                    /// loader fills.
                    /// </summary>
                    internal class Columns
                    {
                        public const string RowNo = "RowNo";
                        public const string MiCode = "MiCode";
                        public const string Date = "Date";
                        public const string Time = "Time";
                        public const string EntryType = "EntryType";
                        public const string LastReading = "LastReading";
                        public const string Reading = "Reading";
                        public const string CalculatedReading = "CalculatedReading";
                        public const string DerivedReading = "DerivedReading";
                        public const string MeterUnit = "MeterUnit";
                        public const string EMType = "EMType";
                        public const string PhysicalMeterCurrentUsage = "PhysicalMeterCurrentUsage";
                        public const string PhysicalMeterTotalUsage = "PhysicalMeterTotalUsage";
                        public const string DocEntry = "DocEntry";
                        public const string Status = "Status";
                        public const string MoDocEntry = "MoDocEntry";
                        public const string MoDocNum = "MoDocNum";
                        public const string IsCorrection = "IsCorrection";
                        public const string Remarks = "Remarks";
                        public const string NumberTurnsOver = "NumberTurnsOver";
                    }

                    public const string Identifier = "ReadHisDt";
                }
            }
        }

        internal class Controls
        {
            internal class Header
            {
                public const string MetTypeCmb = "MetTypeCmb";
                public const string MtrUntCmb = "MtrUntCmb";
                public const string PhsMetCmb = "PhsMetCmb";
                /// <summary>
                /// ReadHisMtx is the item id that both SetComboBoxes and the loader use to reach
                /// the history matrix.
                /// </summary>
                public const string ReadHisMtx = "ReadHisMtx";
            }

            internal class MeterReadingHistoryMatrix
            {
                internal class Columns
                {
                    public const string MeterUnit = "MeterUnit";
                    public const string EntryType = "EntryType";
                }

                /// <summary>
                /// Same string as Controls.Header.ReadHisMtx.
                /// </summary>
                public const string Identifier = "ReadHisMtx";
            }
        }

        internal class ChooseFromLists
        {
            internal class Header
            {

            }
        }

        // Hand-off slots read by SetExternalData during InitializeForm. They must be set before
        // the form initializes. SetExternalData copies and then empties all four, so each value
        // applies to a single opening, and a later opening without new values starts with empty
        // filters.
        public static string ExternalMiCode = "";
        public static string ExternalMeterType = "";
        public static string ExternalMeterUnit = "";
        public static string ExternalPhysicalMICode = "";

        public PhysicalMeterReadingsForm(Application application) : base(application)
        {

        }

        // Doubles every single quote so a value can sit inside the N'...' literals of the filter
        // fragments; for example, "A'1" becomes "A''1". A null value is returned unchanged.
        private static string EscapeSqlValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        // Runs with the form frozen so that combo setup and data loading are drawn once.
        // SetComboBoxes runs before SetExternalData because the display modes and matrix choices
        // must already be in place when values are filled in. The finally block shows and
        // unfreezes the form even when a step throws, after the error has been registered and
        // displayed.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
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
        private void SetComboBoxes(Form form)
        {
            // Each COM wrapper is released in a finally block right after its use. The same local
            // variables are then reused for the next control.
            Items items = null;
            Item item = null;
            ComboBox combo = null;

            try
            {
                items = form.Items;

                item = items.Item(Controls.Header.MetTypeCmb);
                // Only this first combo is cast with "as"; the next two assign item.Specific
                // directly.
                combo = item.Specific as ComboBox;
                try
                {
                    combo.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(combo);
                    Memory.ReleaseComObject(item);
                }

                // Units of measure are fetched once here and used only for the matrix MeterUnit
                // column further down.
                var umList = MaintainableItemForm.GetUnitsOfMeasure();

                item = items.Item(Controls.Header.MtrUntCmb);
                combo = item.Specific;
                try
                {
                    combo.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(combo);
                    Memory.ReleaseComObject(item);
                }

                item = items.Item(Controls.Header.PhsMetCmb);
                combo = item.Specific;
                try
                {
                    combo.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(combo);
                    Memory.ReleaseComObject(item);
                }

                // Each unit's key, converted to a string, becomes the stored value, and its name
                // becomes the shown text. With et_DescriptionOnly, a history row's MeterUnit cell
                // shows the unit name when its key is in this list.
                item = items.Item(Controls.Header.ReadHisMtx);
                Matrix matrix = item.Specific as Matrix;
                Columns columns = matrix.Columns;
                Column col = columns.Item(Controls.MeterReadingHistoryMatrix.Columns.MeterUnit);
                ValidValues validValues = col.ValidValues;
                try
                {
                    foreach (var un in umList)
                    {
                        validValues.Add(un.Key.ToString(), un.Value);
                    }
                    col.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(col);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                }

                // The matrix, column and items are fetched again because the previous references
                // were released in the finally block above.
                item = items.Item(Controls.Header.ReadHisMtx);
                matrix = item.Specific as Matrix;
                columns = matrix.Columns;
                col = columns.Item(Controls.MeterReadingHistoryMatrix.Columns.EntryType);
                validValues = col.ValidValues;
                try
                {
                    // Entry types are a fixed pair: "R" is shown as Reading and "D" as Difference,
                    // matching the EntryType codes that the history query returns.
                    validValues.Add("R", "Reading");
                    validValues.Add("D", "Difference");
                    col.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(col);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // Applies the hand-off values and cascades them through the combos, then loads the
        // history.
        private void SetExternalData(Form form)
        {
            string miCode = PhysicalMeterReadingsForm.ExternalMiCode;
            string emType = PhysicalMeterReadingsForm.ExternalMeterType;
            string umCode = PhysicalMeterReadingsForm.ExternalMeterUnit;
            string phMetCode = PhysicalMeterReadingsForm.ExternalPhysicalMICode;

            // Clearing happens before any form access, so even if a later step throws, the static
            // values do not carry over to the next opening.
            PhysicalMeterReadingsForm.ExternalPhysicalMICode = "";
            PhysicalMeterReadingsForm.ExternalMeterUnit = "";
            PhysicalMeterReadingsForm.ExternalMeterType = "";
            PhysicalMeterReadingsForm.ExternalMiCode = "";

            DataSource dataSource = null;
            UserDataSources dataSources = null;
            UserDataSource miCodeDataSource = null;
            UserDataSource emTypeDataSource = null;
            UserDataSource mtrUntDataSource = null;
            UserDataSource phMetDataSource = null;
            try
            {
                dataSource = form.DataSources;
                dataSources = dataSource.UserDataSources;
                miCodeDataSource = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMiCode);
                emTypeDataSource = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterType);
                mtrUntDataSource = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterUnit);
                phMetDataSource = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemPhysicalMiCode);

                // The order matters. The MI code is set first because FillPhysicalMeterCombo
                // filters by it. Each code is written only after its combo has been refilled. Each
                // later combo is filtered by the values set before it: the type list uses the MI
                // and physical meter codes, and the unit list uses the MI code, physical meter
                // code and type. FillPhysicalMeterCombo still reads whatever the type and unit
                // sources hold at that moment.
                miCodeDataSource.ValueEx = miCode;
                FillPhysicalMeterCombo(form);
                phMetDataSource.ValueEx = phMetCode;
                FillEMTypeCombo(form);
                emTypeDataSource.ValueEx = emType;
                FillMeterUnitCombo(form);
                mtrUntDataSource.ValueEx = umCode;

                // The load runs last so that it uses all four values set above.
                LoadPhysicalMeterReadingsHistory(form);

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(phMetDataSource,
                                        emTypeDataSource,
                                        mtrUntDataSource,
                                        miCodeDataSource,
                                        dataSources,
                                        dataSource);
            }
        }
        // Fills the history data table from the database using the four header values, then pushes
        // the table into the matrix. The form is frozen during the work and unfrozen in the
        // finally block after every COM object has been released.
        internal static void LoadPhysicalMeterReadingsHistory(Form form)
        {
            Items items = null;
            Item matrixItem = null;
            Matrix matrix = null;
            DataSource dataSource = null;
            DataTables dataTables = null;
            DataTable dataTable = null;
            DataRows rows = null;
            UserDataSources dataSources = null;
            UserDataSource miCode = null, phMetCode = null, emType = null, mtrUnt = null;

            List<string> whereClause = null;
            CTRecordset rset = null;

            int recCount, i, turn;

            try
            {
                form.Freeze(true);

                items = form.Items;
                matrixItem = items.Item(PhysicalMeterReadingsForm.Controls.Header.ReadHisMtx);
                matrix = matrixItem.Specific as Matrix;
                dataSource = form.DataSources;
                dataTables = dataSource.DataTables;
                dataTable = dataTables.Item(PhysicalMeterReadingsForm.DataSources.DataTables.MeterReadingHistory.TableName);
                rows = dataTable.Rows;
                dataSources = dataSource.UserDataSources;

                miCode = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMiCode);
                phMetCode = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemPhysicalMiCode);
                emType = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterType);
                mtrUnt = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterUnit);

                // Rows are cleared on every call so repeated loads replace the history instead of
                // appending to it. If no physical meter is chosen, the table stays empty.
                rows.Clear();
                // A physical meter code is required. Without one, no query runs and a warning
                // appears in the status bar instead.
                if (!string.IsNullOrWhiteSpace(phMetCode.ValueEx))
                {
                    // Each fragment starts with " and ", so the template supplies the base WHERE
                    // condition. The fragments are joined with no separator into the template's
                    // {0} slot. A blank MI code, type or unit adds no condition for that field.
                    whereClause = new List<string>();
                    if (!string.IsNullOrWhiteSpace(miCode.ValueEx))
                        whereClause.Add($@" and t0.""U_MICode""=N'{EscapeSqlValue(miCode.ValueEx)}'");
                    if (!string.IsNullOrWhiteSpace(phMetCode.ValueEx))
                        whereClause.Add($@" and t0.""U_PhysicalMICode""=N'{EscapeSqlValue(phMetCode.ValueEx)}'");
                    if (!string.IsNullOrWhiteSpace(emType.ValueEx))
                        whereClause.Add($@" and COALESCE(t0.""U_MeterType"", '')=N'{EscapeSqlValue(emType.ValueEx == "-1" ? "" : emType.ValueEx)}'");
                    if (!string.IsNullOrWhiteSpace(mtrUnt.ValueEx))
                        whereClause.Add($@" and t0.""U_MeterUnit""=N'{EscapeSqlValue(mtrUnt.ValueEx)}'");

                    using (rset = new QueryManager
                    {
                        CommandText = string.Format(MeterReadingResources.GetPhysicalMeterReadingHistory, string.Join("", whereClause))
                    }.Execute(""))
                    {
                        // Recordset row i fills data table row i. Each field is read by its column
                        // name from the query result.
                        for (recCount = rset.RecordCount, i = 0; i < recCount; i++)
                        {
                            dataTable.Rows.Add();
                            // RowNo is 1-based: the first record gets 1.
                            dataTable.SetValue("RowNo", i, i + 1);
                            dataTable.SetValue("MiCode", i, rset.Fields.Item("MiCode").Value);
                            dataTable.SetValue("Date", i, rset.Fields.Item("Date").Value);
                            // Time arrives as an integer in hours-and-minutes form. For example,
                            // 1435 gives 14 and 35 and is shown as "14:35", and 905 is shown as
                            // "9:05", with minutes always padded to two digits and hours not
                            // padded.
                            turn = rset.Fields.Item("Time").Value;
                            dataTable.SetValue("Time", i, string.Format("{0}:{1:00}", turn / 100, turn % 100));
                            dataTable.SetValue("EntryType", i, rset.Fields.Item("EntryType").Value);
                            // Numeric readings and usages are stored as text with exactly three
                            // decimals; for example, 12.5 becomes "12.500", using the current
                            // culture's decimal separator.
                            dataTable.SetValue("LastReading", i, string.Format("{0:0.000}", rset.Fields.Item("LastReading").Value));
                            dataTable.SetValue("Reading", i, string.Format("{0:0.000}", rset.Fields.Item("Reading").Value));
                            dataTable.SetValue("CalculatedReading", i, string.Format("{0:0.000}", rset.Fields.Item("CalculatedReading").Value));
                            dataTable.SetValue("DerivedReading", i, string.Format("{0:0.000}", rset.Fields.Item("DerivedReading").Value));
                            dataTable.SetValue("MeterUnit", i, rset.Fields.Item("MeterUnit").Value);
                            dataTable.SetValue("EMType", i, rset.Fields.Item("EMType").Value);
                            dataTable.SetValue("PhysicalMeterCurrentUsage", i, string.Format("{0:0.000}", rset.Fields.Item("PhysicalMeterCurrentUsage").Value));
                            dataTable.SetValue("PhysicalMeterTotalUsage", i, string.Format("{0:0.000}", rset.Fields.Item("PhysicalMeterTotalUsage").Value));
                            dataTable.SetValue("DocEntry", i, rset.Fields.Item("DocEntry").Value);
                            dataTable.SetValue("Status", i, rset.Fields.Item("Status").Value);
                            dataTable.SetValue("MoDocEntry", i, rset.Fields.Item("MoDocEntry").Value);
                            dataTable.SetValue("MoDocNum", i, rset.Fields.Item("MoDocNum").Value);
                            dataTable.SetValue("IsCorrection", i, rset.Fields.Item("IsCorrection").Value);
                            dataTable.SetValue("Remarks", i, rset.Fields.Item("Remarks").Value);
                            dataTable.SetValue("NumberTurnsOver", i, rset.Fields.Item("NumberTurnsOver").Value);
                            rset.MoveNext();
                        }
                    }
                }
                else
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PhysicalMeterReadingsHistory_SelectPhysicalMeter"),
                                                                                            BoMessageTime.bmt_Short,
                                                                                            BoStatusBarMessageType.smt_Warning);
                // Runs in both branches, so without a physical meter the matrix is reloaded from
                // the now-empty table and shows no rows.
                matrix.LoadFromDataSourceEx(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(mtrUnt,
                                        emType,
                                        phMetCode,
                                        miCode,
                                        dataSources,
                                        rows,
                                        dataTable,
                                        dataTables,
                                        dataSource,
                                        matrix,
                                        matrixItem,
                                        items);
                form.Freeze(false);
            }
        }
        // Rebuilds the physical meter combo from the codes that match the MI code, type and unit,
        // then keeps the previous choice if it is still offered. The combo's own field is left out
        // of the filter, so the list offers every code that fits the other three choices.
        internal static void FillPhysicalMeterCombo(Form form)
        {
            Items items = null;
            Item item = null;
            ComboBox combo = null;
            ValidValues validValues = null;

            DataSource dataSource = null;
            UserDataSources dataSources = null;
            UserDataSource phMetCode = null;
            string oldData;

            UserDataSource miCode = null, emType = null, mtrUnt = null;
            List<string> whereClause = null;

            CTRecordset rset = null;
            List<string> newData = null;
            int recCount, i;
            string data;

            // These COM objects are acquired before the try block, so the finally block releases
            // them only once they all exist.
            items = form.Items;
            item = items.Item(PhysicalMeterReadingsForm.Controls.Header.PhsMetCmb);
            combo = item.Specific as ComboBox;
            validValues = combo.ValidValues;

            dataSource = form.DataSources;
            dataSources = dataSource.UserDataSources;
            phMetCode = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemPhysicalMiCode);
            // The current selection is read before the valid values are cleared so it can be
            // restored afterwards.
            oldData = phMetCode.ValueEx;

            miCode = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMiCode);
            emType = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterType);
            mtrUnt = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterUnit);

            whereClause = new List<string>();
            if (!string.IsNullOrWhiteSpace(miCode.ValueEx))
                whereClause.Add($@" and t0.""U_MICode""=N'{EscapeSqlValue(miCode.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(emType.ValueEx))
                whereClause.Add($@" and COALESCE(t0.""U_MeterType"", '')=N'{EscapeSqlValue(emType.ValueEx == "-1" ? "" : emType.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(mtrUnt.ValueEx))
                whereClause.Add($@" and t0.""U_MeterUnit""=N'{EscapeSqlValue(mtrUnt.ValueEx)}'");

            try
            {
                // Removal runs from the last index down to zero, so removing one entry never
                // shifts the index of an entry still waiting to be removed.
                for (int iv = validValues.Count - 1; iv >= 0; iv--)
                    validValues.Remove(iv, BoSearchKey.psk_Index);

                newData = new List<string>();

                using (rset = new QueryManager
                {
                    CommandText = string.Format(MeterReadingResources.PhysicalMeterReadingsGetPhysicalMiCodes, string.Join("", whereClause))
                }.Execute(""))
                {
                    for (recCount = rset.RecordCount, i = 0; i < recCount; i++)
                    {
                        // The code serves as both the stored value and the shown text.
                        data = (rset.Fields.Item("U_PhysicalMICode").Value).ToString();
                        validValues.Add(data, data);
                        newData.Add(data);
                        rset.MoveNext();
                    }
                }

                // The old selection is written back only if it is among the new codes. Otherwise
                // this method does not write the data source.
                if (newData.Contains(oldData)) phMetCode.ValueEx = oldData;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Releases every wrapper taken above; some references appear twice in the list.
                Memory.ReleaseComObject(validValues,
                                        combo,
                                        item,
                                        items,
                                        miCode,
                                        dataSources,
                                        dataSource,
                                        mtrUnt,
                                        emType,
                                        phMetCode,
                                        miCode,
                                        dataSources,
                                        dataSource);
            }
        }
        // Rebuilds the meter type combo from the types that match the MI code, physical meter code
        // and unit, then restores the previous type if it is still present. Its own field is left
        // out of the filter.
        internal static void FillEMTypeCombo(Form form)
        {
            Items items = null;
            Item item = null;
            ComboBox combo = null;
            ValidValues validValues = null;

            DataSource dataSource = null;
            UserDataSources dataSources = null;
            UserDataSource emType = null;
            string oldData;

            UserDataSource miCode = null, phMetCode = null, mtrUnt = null;
            List<string> whereClause = null;

            CTRecordset rset = null;
            List<string> newData = null;
            int recCount, i;
            string data;
            string desc;

            items = form.Items;
            item = items.Item(PhysicalMeterReadingsForm.Controls.Header.MetTypeCmb);
            combo = item.Specific as ComboBox;
            validValues = combo.ValidValues;

            dataSource = form.DataSources;
            dataSources = dataSource.UserDataSources;
            emType = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterType);
            oldData = emType.ValueEx;

            miCode = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMiCode);
            phMetCode = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemPhysicalMiCode);
            mtrUnt = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterUnit);

            whereClause = new List<string>();
            if (!string.IsNullOrWhiteSpace(miCode.ValueEx))
                whereClause.Add($@" and t0.""U_MICode""=N'{EscapeSqlValue(miCode.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(phMetCode.ValueEx))
                whereClause.Add($@" and t0.""U_PhysicalMICode""=N'{EscapeSqlValue(phMetCode.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(mtrUnt.ValueEx))
                whereClause.Add($@" and t0.""U_MeterUnit""=N'{EscapeSqlValue(mtrUnt.ValueEx)}'");

            try
            {
                for (int iv = validValues.Count - 1; iv >= 0; iv--)
                    validValues.Remove(iv, BoSearchKey.psk_Index);

                newData = new List<string>();

                using (rset = new QueryManager
                {
                    CommandText = string.Format(MeterReadingResources.PhysicalMeterReadingsGetEMTypes, string.Join("", whereClause))
                }.Execute(""))
                {
                    for (recCount = rset.RecordCount, i = 0; i < recCount; i++)
                    {
                        // The type code becomes the value and U_TypeName becomes the shown text.
                        data = (rset.Fields.Item("U_MeterType").Value).ToString();
                        desc = (rset.Fields.Item("U_TypeName").Value).ToString();
                        // A blank type gets the placeholder value "-1" and a translated "not
                        // assigned" description. The filters in the other methods turn "-1" back
                        // into an empty string, so this entry selects untyped readings.
                        if (string.IsNullOrWhiteSpace(data))
                        {
                            data = "-1";
                            desc = Translation.GetTranslatedMessage("DORBEFEN_PhysicalMeterReadingsHistory_Not_Assigned");
                        }
                        validValues.Add(data, desc);
                        newData.Add(data);
                        rset.MoveNext();
                    }
                }

                // If the previous choice was "not assigned", it is restored when the query still
                // returns a blank type, because that entry is stored again as "-1".
                if (newData.Contains(oldData)) emType.ValueEx = oldData;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(validValues,
                                        combo,
                                        item,
                                        items,
                                        miCode,
                                        dataSources,
                                        dataSource,
                                        mtrUnt,
                                        emType,
                                        phMetCode,
                                        miCode,
                                        dataSources,
                                        dataSource);
            }
        }
        // Rebuilds the meter unit combo from the units that match the MI code, physical meter code
        // and type, then restores the previous unit if it is still offered. Its own field is left
        // out of the filter.
        internal static void FillMeterUnitCombo(Form form)
        {
            Items items = null;
            Item item = null;
            ComboBox combo = null;
            ValidValues validValues = null;

            DataSource dataSource = null;
            UserDataSources dataSources = null;
            UserDataSource mtrUnt = null;
            string oldData;

            UserDataSource miCode = null, phMetCode = null, emType = null;
            List<string> whereClause = null;

            CTRecordset rset = null;
            List<string> newData = null;
            int recCount, i;
            // These locals are dynamic, so each value keeps the runtime type of whatever the
            // recordset field returns.
            dynamic data, code, desc;

            items = form.Items;
            item = items.Item(PhysicalMeterReadingsForm.Controls.Header.MtrUntCmb);
            combo = item.Specific as ComboBox;
            validValues = combo.ValidValues;

            dataSource = form.DataSources;
            dataSources = dataSource.UserDataSources;
            mtrUnt = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterUnit);
            oldData = mtrUnt.ValueEx;

            miCode = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMiCode);
            phMetCode = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemPhysicalMiCode);
            emType = dataSources.Item(PhysicalMeterReadingsForm.DataSources.UserDataSources.Header.ItemMeterType);

            whereClause = new List<string>();
            if (!string.IsNullOrWhiteSpace(miCode.ValueEx))
                whereClause.Add($@" and t0.""U_MICode""=N'{EscapeSqlValue(miCode.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(phMetCode.ValueEx))
                whereClause.Add($@" and t0.""U_PhysicalMICode""=N'{EscapeSqlValue(phMetCode.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(emType.ValueEx))
                whereClause.Add($@" and COALESCE(t0.""U_MeterType"", '')=N'{EscapeSqlValue(emType.ValueEx == "-1" ? "" : emType.ValueEx)}'");

            try
            {
                for (int iv = validValues.Count - 1; iv >= 0; iv--)
                    validValues.Remove(iv, BoSearchKey.psk_Index);

                newData = new List<string>();

                using (rset = new QueryManager
                {
                    CommandText = string.Format(MeterReadingResources.PhysicalMeterReadingsGetMetreUnits, string.Join("", whereClause))
                }.Execute(""))
                {
                    for (recCount = rset.RecordCount, i = 0; i < recCount; i++)
                    {
                        // U_MeterUnit is the stored value, taken as the field returns it, while
                        // UomCode and UomName are converted to strings for the description.
                        data = rset.Fields.Item("U_MeterUnit").Value;
                        code = rset.Fields.Item("UomCode").Value.ToString();
                        desc = rset.Fields.Item("UomName").Value.ToString();

                        // The shown text is the code followed by the name in brackets; for
                        // example, code "H" with name "Hours" is shown as "H (Hours)".
                        validValues.Add(data, string.Format("{0} ({1})", code, desc));
                        newData.Add(data);

                        rset.MoveNext();
                    }
                }
                // As in the other fillers, the previous unit is written back only when the new
                // list contains it.
                if (newData.Contains(oldData)) mtrUnt.ValueEx = oldData;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Releases the combo, item and data source wrappers taken before the try block;
                // some references appear twice in the list.
                Memory.ReleaseComObject(validValues,
                                        combo,
                                        item,
                                        items,
                                        miCode,
                                        dataSources,
                                        dataSource,
                                        mtrUnt,
                                        emType,
                                        phMetCode,
                                        miCode,
                                        dataSources,
                                        dataSource);
            }
        }
    }
}
