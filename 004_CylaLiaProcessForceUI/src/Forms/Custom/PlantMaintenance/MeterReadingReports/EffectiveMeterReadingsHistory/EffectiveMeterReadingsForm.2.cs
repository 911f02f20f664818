/*
 * Sets up a meter-readings history form. On initialization it freezes the form, fills combo boxes
 * and matrix columns with valid values, then applies any item code and meter type held in static
 * fields, and loads the history grid. LoadEfectiveMeterReadingsHistory takes the header's MiCode
 * and MeterType user data sources, runs a formatted query, copies each record into the ReadHisDt
 * data table, and refreshes the ReadHisMtx matrix from it. SetExternalData reads the static
 * external fields once and resets them to empty, so they affect only a single form open. Every COM
 * object fetched is released in a finally block.
 */
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System;
using SAPbouiCOM;
using Items = SAPbouiCOM.Items;
using Item = SAPbouiCOM.Item;
using ComboBox = SAPbouiCOM.ComboBox;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory
{
    using System.Collections.Generic;

    /// <summary>
    /// Opens the form from the XML layout and ties it to the DORBEFEN_EfMetReads type; both listed
    /// licence types are required.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/PlantMaintenance/MeterReadingReports/EffectiveMeterReadingsHistory/EffectiveMeterReadingsForm.xml", new string[] { "DORBEFEN_EfMetReads" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProductionOrder)]

    class EffectiveMeterReadingsForm : AbstractFormInitializer
    {
        public EffectiveMeterReadingsForm(Application application) : base(application)
        {
        }

        // Valid values are added before SetExternalData can load rows into the matrix. The finally
        // block shows and unfreezes the form even if setup throws, so after an error the user
        // still gets the form.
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
                // Setup errors are reported through ExceptionHandler and not rethrown, so the form
                // still opens.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Both the header unit combo and the matrix MeterUnit column are filled from the same
        // units-of-measure dictionary. A stored unit key therefore shows the same description in
        // both places. Keys are ints turned into strings, so the stored value is the key text,
        // such as "3".
        private void SetComboBoxes(Form form)
        {
            Items Items = form.Items;
            try
            {
                Item itm = Items.Item("MetTypeCmb");
                ComboBox cmb = itm.Specific as ComboBox;
                try
                {
                    // Only the display mode is set for the meter type combo; no values are added
                    // to it here.
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(new object[] { cmb, itm });
                }


                // The dictionary is fetched once and reused for the header combo and the matrix
                // column.
                Dictionary<int, string> uoms = MaintainableItemForm.GetUnitsOfMeasure();

                itm = Items.Item("MtrUntCmb");
                cmb = itm.Specific as ComboBox;
                ValidValues vv = cmb.ValidValues;
                try
                {
                    foreach (KeyValuePair<int, string> kvp in uoms)
                        vv.Add(kvp.Key.ToString(), kvp.Value);

                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    // The header combo objects are released before the variables are reused for
                    // the matrix.
                    Memory.ReleaseComObject(new object[] { vv, cmb, itm });
                }


                // Meter Unit

                itm = Items.Item("ReadHisMtx");
                Matrix mtx = itm.Specific as Matrix;
                Columns cols = mtx.Columns;
                Column col;

                col = cols.Item("MeterUnit");
                vv = col.ValidValues;
                try
                {
                    foreach (KeyValuePair<int, string> kvp in uoms)
                        vv.Add(kvp.Key.ToString(), kvp.Value);

                    col.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    // Matrix, columns and item are released here and fetched again for the
                    // EntryType block, so each block owns and frees its own references.
                    Memory.ReleaseComObject(new object[] { vv, col, cols, mtx, itm });
                }


                // Entry Type

                itm = Items.Item("ReadHisMtx");
                mtx = itm.Specific as Matrix;
                cols = mtx.Columns;
                col = cols.Item("EntryType");
                vv = col.ValidValues;
                try
                {
                    // Rows hold the codes "R" and "D". With description-only display, the matrix
                    // shows "Reading" or "Difference" instead.
                    vv.Add("R", "Reading");
                    vv.Add("D", "Difference");

                    col.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(new object[] { vv, col, cols, mtx, itm });
                }
            }
            finally
            {
                Memory.ReleaseComObject(new object[] { Items });
            }
        }

        // The shared fields start empty, which SetExternalData treats as no external parameters.
        static EffectiveMeterReadingsForm()
        {
            ExternalMiCode = "";            
            ExternalMeterType = "";            
        }

        // These fields are static, so they are shared by every instance of this form. A value
        // stored before opening is used by the next InitializeForm call.
        static string ExternalMiCode, ExternalMeterType;

        private void SetExternalData(Form form)
        {
            // The values are copied and cleared before any check or load. They apply to one open
            // only, even if the load below throws.
            string miCode = ExternalMiCode;
            string meterType = ExternalMeterType;


            // prepare default for next call without external parameters 
            ExternalMiCode = ExternalMeterType = "";



            // Only the item code decides whether external data is applied. An empty meter type
            // still fills MiCode, but the load then skips the query because it needs both values.
            if (string.IsNullOrWhiteSpace(miCode))
                return;


            DataSource ds = form.DataSources;

            UserDataSources uds = ds.UserDataSources;

            UserDataSource udsMiCode = uds.Item("MiCode");
            UserDataSource udsMeterType = uds.Item("MeterType");
            UserDataSource udsMeterUnit = uds.Item("MeterUnit");

            try
            {
                udsMiCode.ValueEx = miCode;
                udsMeterType.ValueEx = meterType;
                // The unit is looked up from the meter type just written, so the header unit
                // matches that type's U_MeterUnit.
                udsMeterUnit.ValueEx = GetMeterUnit(udsMeterType.ValueEx);

                LoadEfectiveMeterReadingsHistory(form);

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(new object[] { udsMeterUnit, udsMeterType, udsMiCode, uds, ds });
            }
        }

        // Returns U_MeterUnit from @DORBEFEN_OEMT for the row whose Code equals the meter type;
        // string.Empty is the value used as the default.
        internal static string GetMeterUnit(string meterType)
        {
            // The query reads U_MeterUnit from @DORBEFEN_OEMT where Code equals meterType. The
            // string.Empty argument is the fallback value.
            return QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OEMT", "U_MeterUnit","Code",meterType);
        }

        // Existing rows are always cleared before loading. If the item code or meter type is
        // blank, the matrix is reloaded empty instead of keeping stale rows.
        internal static void LoadEfectiveMeterReadingsHistory(Form form)
        {                     
            form.Freeze(true);

            SAPbouiCOM.Items Items = form.Items;
            SAPbouiCOM.Item MtxHisItm = Items.Item("ReadHisMtx");
            SAPbouiCOM.Matrix mtx = MtxHisItm.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.DataSource ds = form.DataSources;
            SAPbouiCOM.DataTables dts = ds.DataTables;
            SAPbouiCOM.DataTable dt = dts.Item("ReadHisDt");
            SAPbouiCOM.DataRows rows = dt.Rows;


            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
            SAPbouiCOM.UserDataSource udsMiCode = uds.Item("MiCode");
            SAPbouiCOM.UserDataSource udsMeterType = uds.Item("MeterType");

            try
            {                
                rows.Clear();

                if (!string.IsNullOrWhiteSpace(udsMiCode.ValueEx) && !string.IsNullOrWhiteSpace(udsMeterType.ValueEx))
                {
                    QueryManager q = new QueryManager();
                    // Single quotes are doubled before formatting into the query text, so an item
                    // code A'B is sent as A''B.
                    q.CommandText = string.Format(MeterReadingResources.GetEffectiveMeterReadingHistory, udsMiCode.ValueEx.Replace("'", "''"), udsMeterType.ValueEx.Replace("'", "''"));

                    using (CTRecordset rs = q.Execute())
                    {
                        // The counter i is both the recordset position and the data table row
                        // index. RowNo stores i + 1, so the first record shows as row 1.
                        int cnt = rs.RecordCount, i = 0;

                        while (i < cnt)
                        {
                            // The rows were cleared at the start, so each Add appends exactly row
                            // i.
                            dt.Rows.Add();                        

                            dt.SetValue("RowNo", i, i + 1);

                            dt.SetValue("Date", i, rs.Fields.Item("Date").Value);

                            // Time comes back as an integer of the form hhmm. For example, 1405
                            // becomes "14:05" and 905 becomes "9:05", because the minutes are
                            // padded to two digits.
                            int tm = (int)rs.Fields.Item("Time").Value;
                            dt.SetValue("Time", i, $"{tm / 100}:{tm % 100:00}" );
                            
                            dt.SetValue("EntryType",i, rs.Fields.Item("EntryType").Value);
                            
                            // Numeric values are stored as text with three decimals, so 12.5
                            // becomes "12.500". string.Format uses the current culture for the
                            // decimal separator.
                            dt.SetValue("LastReading", i, string.Format("{0:0.000}",rs.Fields.Item("LastReading").Value));
                            

                            dt.SetValue("Reading", i, string.Format("{0:0.000}", rs.Fields.Item("Reading").Value));

                            
                            dt.SetValue("CalculatedReading", i, string.Format("{0:0.000}", rs.Fields.Item("CalculatedReading").Value));

                            dt.SetValue("DerivedReading",i, string.Format("{0:0.000}", rs.Fields.Item("DerivedReading").Value));

                            dt.SetValue("MeterUnit", i, rs.Fields.Item("MeterUnit").Value);

                            dt.SetValue("TotalUsage", i, string.Format("{0:0.000}", rs.Fields.Item("TotalUsage").Value));

                            dt.SetValue("UsageSinceInstall", i, string.Format("{0:0.000}", rs.Fields.Item("UsageSinceInstall").Value));

                            dt.SetValue("DocEntry", i, rs.Fields.Item("DocEntry").Value);

                            dt.SetValue("Status", i, rs.Fields.Item("Status").Value);

                            dt.SetValue("MoDocEntry", i, rs.Fields.Item("MoDocEntry").Value);

                            dt.SetValue("MoDocNum", i, rs.Fields.Item("MoDocNum").Value);

                            dt.SetValue("PhysicalMICode",i, rs.Fields.Item("PhysicalMICode").Value);


                            dt.SetValue("Inherited", i, rs.Fields.Item("Inherited").Value);
                            dt.SetValue("IsCorrection", i, rs.Fields.Item("IsCorrection").Value);

                            dt.SetValue("Remarks", i, rs.Fields.Item("Remarks").Value);
                            
                            dt.SetValue("NumberTurnsOver", i, rs.Fields.Item("NumberTurnsOver").Value);

                            rs.MoveNext();
                            i++;
                        }

                    }
                }
                    
                // The matrix is refreshed from the data table on every call, including the empty
                // case.
                mtx.LoadFromDataSourceEx(true);
            }
            finally
            {

                // References are released before unfreezing. The freeze from the start of this
                // method is lifted even if the query or a field read throws.
                Memory.ReleaseComObject(new object[] { udsMeterType, udsMiCode, uds, rows, dt, dts, ds, mtx, MtxHisItm, Items });
                form.Freeze(false);
            }

        }

        // These nested classes and those below have no members. The methods above write control,
        // column and data source IDs as literals.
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
    }
}
