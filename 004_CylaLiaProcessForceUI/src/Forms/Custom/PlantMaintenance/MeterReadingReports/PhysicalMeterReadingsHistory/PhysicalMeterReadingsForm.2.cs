/*
 * Shows a history of physical meter readings, filtered by MI code, physical meter, meter type and
 * meter unit. On load, InitializeForm freezes the form and sets the combos to show descriptions.
 * It then fills the matrix column lists and applies the filter values left in the static External
 * fields. Those values are read once and cleared. The three combo fill methods and the history
 * loader all read the four user data sources and narrow their queries by them. Each method
 * releases every COM object it fetched in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The attribute names the XML layout, the form type string and the licence types that are
    /// passed to the form loader.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/MeterReadingReports/PhysicalMeterReadingsHistory/PhysicalMeterReadingsForm.xml", new string[] { "DORBEFEN_PhMetReads" }, RequiredLicenceType.BaseModule, RequiredLicenceType.AllowedDocsInstances)]
    internal class PhysicalMeterReadingsForm : AbstractFormInitializer
    {
        // Values to pre-fill the filters of the next form that is initialized. SetExternalData
        // copies them and resets all four to empty, so they take effect on one form only. An empty
        // value means that filter is not used.
        internal static string ExternalMiCode = "";
        internal static string ExternalMeterType = "";
        internal static string ExternalMeterUnit = "";
        internal static string ExternalPhysicalMICode = "";

        public PhysicalMeterReadingsForm(Application application) : base(application)
        {
        }

        // Errors are registered and shown rather than thrown. The finally block makes the form
        // visible and unfrozen even after a failure. SetComboBoxes runs first, so the matrix
        // columns already have their valid values when SetExternalData loads the history rows.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                this.SetComboBoxes(form);
                this.SetExternalData(form);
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

        // Sets the header combos to show descriptions only and fills the valid values of two
        // matrix columns. The header combo lists are filled later by the Fill methods. Each item,
        // specific, column and collection is released in its own finally block, inner objects
        // before the ones they came from.
        private void SetComboBoxes(Form form)
        {
            var formItems = form.Items;
            try
            {
                // Set expand type.
                var metTypeItem = formItems.Item(Controls.Header.MeterTypeCombo);
                var metTypeCmb = metTypeItem.Specific as ComboBox;
                try
                {
                    // With et_DescriptionOnly the combo shows the description of the selected
                    // valid value instead of its key.
                    metTypeCmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(metTypeCmb);
                    Memory.ReleaseComObject(metTypeItem);
                }

                // The units dictionary is fetched here but is only used for the MeterUnit matrix
                // column further down, not for the header unit combo.
                var unitsDict = MaintainableItem.MaintainableItemForm.GetUnitsOfMeasure();
                var metUntItem = formItems.Item(Controls.Header.MeterUnitCombo);
                var metUntCmb = metUntItem.Specific as ComboBox;
                try
                {
                    metUntCmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(metUntCmb);
                    Memory.ReleaseComObject(metUntItem);
                }

                var pmrItem = formItems.Item(Controls.Header.PhysicalMeterCombo);
                var pmrCmb = pmrItem.Specific as ComboBox;
                try
                {
                    pmrCmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(pmrCmb);
                    Memory.ReleaseComObject(pmrItem);
                }

                // Fills the MeterUnit column of the history matrix, so the unit codes in the data
                // table are shown by their names.
                var mirItem = formItems.Item(Controls.MeterReadingHistoryMatrix.Identifier);
                var mirMtx = mirItem.Specific as Matrix;
                var mirHdr = mirMtx.Columns;
                var munCol = mirHdr.Item(Controls.MeterReadingHistoryMatrix.Columns.MeterUnit);
                var texColVds = munCol.ValidValues;
                try
                {
                    foreach (var unitKvp in unitsDict)
                    {
                        // The key is turned into a string to become the stored value, and the
                        // dictionary value becomes the shown description.
                        texColVds.Add(unitKvp.Key.ToString(), unitKvp.Value);
                    }
                    munCol.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(texColVds);
                    Memory.ReleaseComObject(munCol);
                    Memory.ReleaseComObject(mirHdr);
                    Memory.ReleaseComObject(mirMtx);
                    Memory.ReleaseComObject(mirItem);
                }

                // Entry type codes as stored in the history rows. R is shown as Reading and D as
                // Difference in the EntryType column.
                var entriesDict = new Dictionary<string, string>()
                {
                    { "R", "Reading" },
                    { "D", "Difference" }
                };
                // The matrix is fetched again here, because the earlier references were already
                // released in the block above.
                var ttypItem = formItems.Item(Controls.MeterReadingHistoryMatrix.Identifier);
                var ttypMtx = ttypItem.Specific as Matrix;
                var ttypHdr = ttypMtx.Columns;
                var tytCol = ttypHdr.Item(Controls.MeterReadingHistoryMatrix.Columns.EntryType);
                var tytColVds = tytCol.ValidValues;
                try
                {
                    foreach (var entryTypeKvp in entriesDict)
                    {
                        tytColVds.Add(entryTypeKvp.Key, entryTypeKvp.Value);
                    }
                    tytCol.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(tytColVds);
                    Memory.ReleaseComObject(tytCol);
                    Memory.ReleaseComObject(ttypHdr);
                    Memory.ReleaseComObject(ttypMtx);
                    Memory.ReleaseComObject(ttypItem);
                }
            }
            finally
            {
                // The items collection is released last, after every item taken from it.
                Memory.ReleaseComObject(formItems);
            }
        }

        // Moves the external values into the filter data sources and rebuilds each dependent
        // combo. It then loads the history once with all four filters set.
        private void SetExternalData(Form form)
        {
            // The statics are copied into locals, and then all four are cleared before any form
            // call. This way a failure further down still leaves no stale values for the next
            // form.
            var ExternalMiCode = PhysicalMeterReadingsForm.ExternalMiCode;
            var ExternalMeterType = PhysicalMeterReadingsForm.ExternalMeterType;
            var ExternalMeterUnit = PhysicalMeterReadingsForm.ExternalMeterUnit;
            var ExternalPhysicalMICode = PhysicalMeterReadingsForm.ExternalPhysicalMICode;
            PhysicalMeterReadingsForm.ExternalPhysicalMICode = PhysicalMeterReadingsForm.ExternalMeterUnit = PhysicalMeterReadingsForm.ExternalMeterType = PhysicalMeterReadingsForm.ExternalMiCode = "";

            var srcs = form.DataSources;
            var userSrcs = srcs.UserDataSources;
            var miCodSrc = userSrcs.Item(DataSources.UserDataSources.Header.MiCode);
            var meterTypeSrc = userSrcs.Item(DataSources.UserDataSources.Header.MeterType);
            var meterUnitSrc = userSrcs.Item(DataSources.UserDataSources.Header.MeterUnit);
            var phMet              = userSrcs.Item(DataSources.UserDataSources.Header.PhMetCode);
            try
            {
                // The order matters because each Fill method narrows its query by the filters
                // already set. The MI code is set first, so the physical meter list is limited to
                // it. The physical meter is set before the type combo is filled, and the type
                // before the unit combo. After each fill the external value is assigned as given,
                // whether or not the new list contains it.
                miCodSrc.ValueEx = ExternalMiCode;
                FillPhysicalMeterCombo(form);
                phMet.ValueEx = ExternalPhysicalMICode;
                FillEMTypeCombo(form);
                meterTypeSrc.ValueEx = ExternalMeterType;
                FillMeterUnitCombo(form);
                meterUnitSrc.ValueEx = ExternalMeterUnit;
                // If no physical meter code was passed in, this load shows the selection warning
                // and leaves the matrix empty.
                LoadPhysicalMeterReadingsHistory(form);
            }
            catch (Exception ex)
            {
                // Errors from the fills or the load are reported here, so they do not reach the
                // catch in InitializeForm.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(phMet);
                Memory.ReleaseComObject(meterTypeSrc);
                Memory.ReleaseComObject(meterUnitSrc);
                Memory.ReleaseComObject(miCodSrc);
                Memory.ReleaseComObject(userSrcs);
                Memory.ReleaseComObject(srcs);
            }

            return;
        }

        // Doubles each single quote, so a value such as ab'c becomes ab''c and stays inside the
        // N'...' literal it is placed in. Null is returned unchanged.
        private static string EscapeSqlValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        // Clears the history data table and refills it only when a physical meter is selected.
        // Otherwise it shows a warning. The matrix is reloaded from the data table in both cases,
        // so without a meter it ends up empty. Each filter that is not blank adds one condition.
        internal static void LoadPhysicalMeterReadingsHistory(Form form)
        {
            form.Freeze(true);
            var formItems = form.Items;
            var mirItem = formItems.Item(Controls.MeterReadingHistoryMatrix.Identifier);
            var mirMtx  = mirItem.Specific as Matrix;
            var srcs    = form.DataSources;
            var tades   = srcs.DataTables;
            var mirDt   = tades.Item(DataSources.DataTables.MeterReadingHistory.Identifier);
            var mirRows = mirDt.Rows;
            var useades = srcs.UserDataSources;
            var miCodSrc      = useades.Item(DataSources.UserDataSources.Header.MiCode);
            var phMetSrc      = useades.Item(DataSources.UserDataSources.Header.PhMetCode);
            var meterTypeSrc  = useades.Item(DataSources.UserDataSources.Header.MeterType);
            var meterUnitSrc  = useades.Item(DataSources.UserDataSources.Header.MeterUnit);
            try
            {
                mirRows.Clear();
                // A physical meter is required, so the history query never runs for all meters at
                // once.
                if (!string.IsNullOrWhiteSpace(phMetSrc.ValueEx))
                {
                    var conditions = new List<string>();
                    // Each fragment starts with " and", so the joined fragments extend an existing
                    // condition in the resource query at its {0} placeholder. With no fragments,
                    // {0} becomes an empty string.
                    if(!string.IsNullOrWhiteSpace(miCodSrc.ValueEx)) conditions.Add($" and t0.\"U_MICode\"=N'{EscapeSqlValue(miCodSrc.ValueEx)}'");
                    if (!string.IsNullOrWhiteSpace(phMetSrc.ValueEx)) conditions.Add($" and t0.\"U_PhysicalMICode\"=N'{EscapeSqlValue(phMetSrc.ValueEx)}'");
                    // The value -1 is the key FillEMTypeCombo gives to rows without a meter type.
                    // It is mapped back to an empty string and compared against COALESCE of the
                    // column, so rows whose type is null or empty both match.
                    if (!string.IsNullOrWhiteSpace(meterTypeSrc.ValueEx)) conditions.Add($" and COALESCE(t0.\"U_MeterType\", '')=N'{EscapeSqlValue(meterTypeSrc.ValueEx == "-1" ? "" : meterTypeSrc.ValueEx)}'");
                    if (!string.IsNullOrWhiteSpace(meterUnitSrc.ValueEx)) conditions.Add($" and t0.\"U_MeterUnit\"=N'{EscapeSqlValue(meterUnitSrc.ValueEx)}'");

                    var mqr = new QueryManager()
                    {
                        CommandText = string.Format(MeterReadingResources.GetPhysicalMeterReadingHistory, string.Join("", conditions))
                    };
                    using (CTRecordset mrs = mqr.Execute())
                    {
                        var count = mrs.RecordCount;
                        // Reads exactly RecordCount rows, moving the cursor forward once per row.
                        // Each data table row is added before its cells are set. RowNo is 1-based,
                        // so the first record gets 1.
                        for (int i = 0; i < count; i++)
                        {
                            mirRows.Add();
                            mirDt.SetValue("RowNo", i, i + 1);
                            mirDt.SetValue("MiCode", i, mrs.Fields.Item("MiCode").Value);
                            mirDt.SetValue("Date", i, mrs.Fields.Item("Date").Value);
                            // The integer is split as hours and minutes, hundreds against the
                            // rest. For example, 930 becomes 9:30, 1405 becomes 14:05 and 5
                            // becomes 0:05.
                            int timeInMins = mrs.Fields.Item("Time").Value;
                            mirDt.SetValue("Time", i, string.Format("{0}:{1:00}", timeInMins/100, timeInMins%100));
                            mirDt.SetValue("EntryType", i, mrs.Fields.Item("EntryType").Value);
                            // Numeric values are stored as text with three decimals, for example
                            // 12.5 becomes 12.500. The string.Format call has no format provider,
                            // so the current culture's decimal separator is used.
                            mirDt.SetValue("LastReading", i, string.Format("{0:0.000}", mrs.Fields.Item("LastReading").Value));
                            mirDt.SetValue("Reading", i, string.Format("{0:0.000}", mrs.Fields.Item("Reading").Value));
                            mirDt.SetValue("CalculatedReading", i, string.Format("{0:0.000}", mrs.Fields.Item("CalculatedReading").Value));
                            mirDt.SetValue("DerivedReading", i, string.Format("{0:0.000}", mrs.Fields.Item("DerivedReading").Value));
                            mirDt.SetValue("MeterUnit", i, mrs.Fields.Item("MeterUnit").Value);
                            mirDt.SetValue("EMType", i, mrs.Fields.Item("EMType").Value);
                            mirDt.SetValue("PhysicalMeterCurrentUsage", i, string.Format("{0:0.000}", mrs.Fields.Item("PhysicalMeterCurrentUsage").Value));
                            mirDt.SetValue("PhysicalMeterTotalUsage", i, string.Format("{0:0.000}", mrs.Fields.Item("PhysicalMeterTotalUsage").Value));
                            mirDt.SetValue("DocEntry", i, mrs.Fields.Item("DocEntry").Value);
                            mirDt.SetValue("Status", i, mrs.Fields.Item("Status").Value);
                            mirDt.SetValue("MoDocEntry", i, mrs.Fields.Item("MoDocEntry").Value);
                            mirDt.SetValue("MoDocNum", i, mrs.Fields.Item("MoDocNum").Value);
                            mirDt.SetValue("IsCorrection", i, mrs.Fields.Item("IsCorrection").Value);
                            mirDt.SetValue("Remarks", i, mrs.Fields.Item("Remarks").Value);
                            mirDt.SetValue("NumberTurnsOver", i, mrs.Fields.Item("NumberTurnsOver").Value);
                            mrs.MoveNext();
                        }
                    }
                }
                else
                {
                    // Shown for a short time as a warning in the application status bar. The text
                    // comes from the translation key.
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PhysicalMeterReadingsHistory_SelectPhysicalMeter"),
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Warning);
                }

                // Copies the data table into the matrix. This runs after both branches, so a
                // cleared table also clears the displayed rows.
                mirMtx.LoadFromDataSourceEx();
            }
            finally
            {
                Memory.ReleaseComObject(useades);
                Memory.ReleaseComObject(phMetSrc);
                Memory.ReleaseComObject(meterUnitSrc);
                Memory.ReleaseComObject(meterTypeSrc);
                Memory.ReleaseComObject(miCodSrc);
                Memory.ReleaseComObject(tades);
                Memory.ReleaseComObject(srcs);
                Memory.ReleaseComObject(mirDt);
                Memory.ReleaseComObject(mirRows);
                Memory.ReleaseComObject(mirMtx);
                Memory.ReleaseComObject(mirItem);
                Memory.ReleaseComObject(formItems);
                // The freeze from the start of the method is undone here, even if the query or row
                // filling throws.
                form.Freeze(false);
            }
        }

        // Rebuilds the physical meter combo from the codes the query returns. The query is
        // narrowed by MI code, meter type and unit, but not by the physical meter itself. The
        // current selection is read before the list is cleared and written back only if the new
        // list still contains it. Otherwise the data source is left as it was.
        internal static void FillPhysicalMeterCombo(Form form)
        {
            var formItems  = form.Items;
            var metRdgItem = formItems.Item(Controls.Header.PhysicalMeterCombo);
            var metRdgCmb  = metRdgItem.Specific as ComboBox;
            var metRdgVds  = metRdgCmb.ValidValues;
            var srcs       = form.DataSources;
            var useades    = srcs.UserDataSources;
            var phMetSrc   = useades.Item(DataSources.UserDataSources.Header.PhMetCode);
            var phMetCode  = phMetSrc.ValueEx;
            var miCodSrc      = useades.Item(DataSources.UserDataSources.Header.MiCode);
            var meterTypeSrc  = useades.Item(DataSources.UserDataSources.Header.MeterType);
            var meterUnitSrc  = useades.Item(DataSources.UserDataSources.Header.MeterUnit);
            var conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(miCodSrc.ValueEx)) conditions.Add($" and t0.\"U_MICode\"=N'{EscapeSqlValue(miCodSrc.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(meterTypeSrc.ValueEx)) conditions.Add($" and COALESCE(t0.\"U_MeterType\", '')=N'{EscapeSqlValue(meterTypeSrc.ValueEx == "-1" ? "" : meterTypeSrc.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(meterUnitSrc.ValueEx)) conditions.Add($" and t0.\"U_MeterUnit\"=N'{EscapeSqlValue(meterUnitSrc.ValueEx)}'");
            try
            {
                // Removal goes from the last index down, so the indexes of the remaining entries
                // do not shift while the list is cleared.
                for (int i = metRdgVds.Count - 1; i >= 0; i--)
                {
                    metRdgVds.Remove(i, BoSearchKey.psk_Index);
                }

                var strs = new List<string>();
                var mqr = new QueryManager()
                {
                    CommandText = string.Format(MeterReadingResources.PhysicalMeterReadingsGetPhysicalMiCodes, string.Join("", conditions))
                };
                using (CTRecordset mrs = mqr.Execute())
                {
                    var count = mrs.RecordCount;
                    for (int i = 0; i < count; i++)
                    {
                        // The code is used as both the value and the description of the combo
                        // entry.
                        string val = mrs.Fields.Item("U_PhysicalMICode").Value.ToString();
                        metRdgVds.Add(val, val);
                        strs.Add(val);
                        mrs.MoveNext();
                    }
                }
                // Reassigning the previous code keeps the selection after the list has been
                // rebuilt.
                if (strs.Contains(phMetCode)) phMetSrc.ValueEx = phMetCode;
            }
            finally
            {
                Memory.ReleaseComObject(metRdgVds);
                Memory.ReleaseComObject(metRdgCmb);
                Memory.ReleaseComObject(metRdgItem);
                Memory.ReleaseComObject(formItems);
                Memory.ReleaseComObject(useades);
                Memory.ReleaseComObject(miCodSrc);
                Memory.ReleaseComObject(meterTypeSrc);
                Memory.ReleaseComObject(meterUnitSrc);
                Memory.ReleaseComObject(phMetSrc);
                Memory.ReleaseComObject(srcs);
            }
        }

        // Rebuilds the meter type combo, narrowed by MI code, physical meter and unit but not by
        // type. The previous type is restored only if the new list contains it.
        internal static void FillEMTypeCombo(Form form)
        {
            var formItems  = form.Items;
            var metTypeItem = formItems.Item(Controls.Header.MeterTypeCombo);
            var metTypeCmb  = metTypeItem.Specific as ComboBox;
            var metTypeVds  = metTypeCmb.ValidValues;
            var srcs          = form.DataSources;
            var useades       = srcs.UserDataSources;
            var meterTypeSrc  = useades.Item(DataSources.UserDataSources.Header.MeterType);
            var metType       = meterTypeSrc.ValueEx;
            var miCodSrc      = useades.Item(DataSources.UserDataSources.Header.MiCode);
            var phMetSrc      = useades.Item(DataSources.UserDataSources.Header.PhMetCode);
            var meterUnitSrc  = useades.Item(DataSources.UserDataSources.Header.MeterUnit);
            var conditions    = new List<string>();
            if (!string.IsNullOrWhiteSpace(miCodSrc.ValueEx)) conditions.Add($" and t0.\"U_MICode\"=N'{EscapeSqlValue(miCodSrc.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(phMetSrc.ValueEx)) conditions.Add($" and t0.\"U_PhysicalMICode\"=N'{EscapeSqlValue(phMetSrc.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(meterUnitSrc.ValueEx)) conditions.Add($" and t0.\"U_MeterUnit\"=N'{EscapeSqlValue(meterUnitSrc.ValueEx)}'");
            try
            {
                for (int i = metTypeVds.Count - 1; i >= 0; i--)
                {
                    metTypeVds.Remove(i, BoSearchKey.psk_Index);
                }

                var strs = new List<string>();
                var mqr = new QueryManager()
                {
                    CommandText = string.Format(MeterReadingResources.PhysicalMeterReadingsGetEMTypes, string.Join("", conditions))
                };
                using (CTRecordset mrs = mqr.Execute())
                {
                    var count = mrs.RecordCount;
                    for (int i = 0; i < count; i++)
                    {
                        string key   = mrs.Fields.Item("U_MeterType").Value.ToString();
                        string value = mrs.Fields.Item("U_TypeName").Value.ToString();
                        // A blank meter type gets the key -1 and a translated "not assigned"
                        // label. The query builders turn -1 back into an empty-string match.
                        if (string.IsNullOrWhiteSpace(key))
                        {
                            key = "-1";
                            value = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PhysicalMeterReadingsHistory_Not_Assigned");
                        }
                        metTypeVds.Add(key, value);
                        strs.Add(key);
                        mrs.MoveNext();
                    }
                }
                // Comparison is by key, so a previous selection of -1 is kept when unassigned rows
                // are still returned.
                if (strs.Contains(metType)) meterTypeSrc.ValueEx = metType;
            }
            finally
            {
                Memory.ReleaseComObject(metTypeVds);
                Memory.ReleaseComObject(metTypeCmb);
                Memory.ReleaseComObject(metTypeItem);
                Memory.ReleaseComObject(formItems);
                Memory.ReleaseComObject(useades);
                Memory.ReleaseComObject(miCodSrc);
                Memory.ReleaseComObject(phMetSrc);
                Memory.ReleaseComObject(meterUnitSrc);
                Memory.ReleaseComObject(meterTypeSrc);
                Memory.ReleaseComObject(srcs);
            }
        }

        // Rebuilds the meter unit combo, narrowed by MI code, physical meter and type but not by
        // unit. The previous unit is restored only if the new list contains it.
        internal static void FillMeterUnitCombo(Form form)
        {
            var formItems    = form.Items;
            var metUntItem   = formItems.Item(Controls.Header.MeterUnitCombo);
            var metUntCmb    = metUntItem.Specific as ComboBox;
            var metUntVds    = metUntCmb.ValidValues;
            var srcs         = form.DataSources;
            var useades      = srcs.UserDataSources;
            var meterUnitSrc = useades.Item(DataSources.UserDataSources.Header.MeterUnit);
            var metUntCode   = meterUnitSrc.ValueEx;
            var miCodSrc     = useades.Item(DataSources.UserDataSources.Header.MiCode);
            var phMetSrc     = useades.Item(DataSources.UserDataSources.Header.PhMetCode);
            var meterTypeSrc = useades.Item(DataSources.UserDataSources.Header.MeterType);
            var conditions   = new List<string>();
            if (!string.IsNullOrWhiteSpace(miCodSrc.ValueEx)) conditions.Add($" and t0.\"U_MICode\"=N'{EscapeSqlValue(miCodSrc.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(phMetSrc.ValueEx)) conditions.Add($" and t0.\"U_PhysicalMICode\"=N'{EscapeSqlValue(phMetSrc.ValueEx)}'");
            if (!string.IsNullOrWhiteSpace(meterTypeSrc.ValueEx)) conditions.Add($" and COALESCE(t0.\"U_MeterType\", '')=N'{EscapeSqlValue(meterTypeSrc.ValueEx == "-1" ? "" : meterTypeSrc.ValueEx)}'");
            try
            {
                for (int i = metUntVds.Count - 1; i >= 0; i--)
                {
                    metUntVds.Remove(i, BoSearchKey.psk_Index);
                }

                var strs = new List<string>();
                var mqr = new QueryManager()
                {
                    CommandText = string.Format(MeterReadingResources.PhysicalMeterReadingsGetMetreUnits, string.Join("", conditions))
                };
                using (CTRecordset mrs = mqr.Execute())
                {
                    var count = mrs.RecordCount;
                    for (int i = 0; i < count; i++)
                    {
                        // The field value is passed to Add as is, and its string form is kept in
                        // strs for the later comparison with the previous selection.
                        var code = mrs.Fields.Item("U_MeterUnit").Value;
                        var cmbName = mrs.Fields.Item("UomCode").Value.ToString();
                        var name = mrs.Fields.Item("UomName").Value.ToString();
                        // The description joins the unit code and name, for example code KG with
                        // name Kilogram is shown as KG (Kilogram).
                        metUntVds.Add(code, string.Format("{0} ({1})", cmbName, name));
                        strs.Add(code.ToString());
                        mrs.MoveNext();
                    }
                }
                if (strs.Contains(metUntCode)) meterUnitSrc.ValueEx = metUntCode;
            }
            finally
            {
                Memory.ReleaseComObject(metUntVds);
                Memory.ReleaseComObject(metUntCmb);
                Memory.ReleaseComObject(metUntItem);
                Memory.ReleaseComObject(formItems);
                Memory.ReleaseComObject(useades);
                Memory.ReleaseComObject(miCodSrc);
                Memory.ReleaseComObject(phMetSrc);
                Memory.ReleaseComObject(meterTypeSrc);
                Memory.ReleaseComObject(meterUnitSrc);
                Memory.ReleaseComObject(srcs);
            }
        }

        // Item UIDs used in form.Items.Item lookups. They must match the UIDs in the form's XML
        // layout.
        internal class Controls
        {
            internal class Header
            {
                //Combos.
                public const string MeterTypeCombo = "MetTypeCmb";
                public const string MeterUnitCombo = "MtrUntCmb";
                public const string PhysicalMeterCombo = "PhsMetCmb";
            }

            internal class MeterReadingHistoryMatrix
            {
                /// <summary>
                /// UID of the history matrix. SetComboBoxes fills two of its columns, and
                /// LoadPhysicalMeterReadingsHistory reloads it from the data table.
                /// </summary>
                public const string Identifier = "ReadHisMtx";

                internal class Columns
                {
                    public const string EntryType = "EntryType";
                    public const string MeterUnit = "MeterUnit";
                }
            }
        }

        // Names of the user data sources that hold the four filter values, and of the data table
        // behind the history matrix.
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                    /// <summary>
                    /// These four user data sources are read by every Fill method and by the
                    /// history loader. SetExternalData writes all of them.
                    /// </summary>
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
                    /// UID of the data table that LoadPhysicalMeterReadingsHistory clears and fills
                    /// before loading the matrix.
                    /// </summary>
                    public const string Identifier = "ReadHisDt";

                    /// <summary>
                    /// The history column names are written as literals in
                    /// LoadPhysicalMeterReadingsHistory instead of here.
                    /// </summary>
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
    }
}
