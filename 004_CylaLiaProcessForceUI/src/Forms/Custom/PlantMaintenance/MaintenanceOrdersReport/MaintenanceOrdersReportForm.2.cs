/*
 * Shows a report of maintenance orders in a matrix, filtered by a maintainable item code and
 * optionally a PM schedule code and schedule line id. When the form is initialized, six matrix
 * combo columns get their valid values, and then any values left in the static External fields are
 * consumed. If an item code was among them, the values are written to the header user data sources
 * and the report is loaded. LoadMaintenanceOrdersReport reads those same user data sources, fills
 * the data table from a query, loads the matrix and applies per-row colours through CommonSetting
 * XML. Every method releases the COM objects it fetched in a finally block.
 */
using System;
using System.Linq;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Model;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.Settings;
using CylaLia.ProcessForce.API.Utils;
using SAPbouiCOM;
using System.Xml.Linq;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using static CylaLia.ProcessForce.API.Queries.Query;
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersReport {
    /// <summary>
    /// The form is loaded from its XML definition and opened from the DORBEFEN_MOReport menu; the form
    /// and menu require different licence types.
    /// </summary>
    [LoadForm(FilePath: "UI/Forms/Custom/PlantMaintenance/MaintenanceOrdersReport/MaintenanceOrdersReportForm.xml", rootMenuUID: new[] { "DORBEFEN_MOReport" }, RequiredLicenceTypeForm: RequiredLicenceType.Release, RequiredLicenceTypeMenu: RequiredLicenceType.Enterprise)]
    internal class MaintenanceOrdersReportForm : AbstractFormInitializer {
        // The five static fields hand values to the next form that is initialized and are shared
        // by every instance. SetExternalData reads them and then empties them. If SetComboBoxes
        // throws, SetExternalData never runs, so the values stay for the following initialization.
        public static string ExternalMiCode = "";
        public static string ExternalMiName = "";
        public static string ExternalPMScheduleCode = "";
        public static string ExternalPMScheduleLineCode = "";
        public static string ExternalPMScheduleLineId = "";

        // Only passes the SAP application object to the base initializer.
        public MaintenanceOrdersReportForm(Application application) : base(application) { }
        // The form stays frozen while combos are set and data is prefilled. The finally block
        // always makes it visible and unfreezes it, so a failure is reported and the form still
        // opens.
        public override void InitializeForm(Form form) {
            try {
                form.Freeze(true);
                SetComboBoxes(form);
                SetExternalData(form);
            } catch (Exception e) { CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); } finally {
                // This runs in the finally block, so the form is shown even when setup threw an
                // exception.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // Loads valid values into six combo columns of the report matrix, each taken from a
        // dictionary. There is no catch block, so any exception goes to InitializeForm, which then
        // skips SetExternalData.
        private void SetComboBoxes(Form form) {
            var items = form.Items;
            try {
                // The unit-of-measure keys are turned into strings through ToString. ToDictionary
                // throws if two keys give the same string.
                var uomDictionary = MaintainableItemForm.GetUnitsOfMeasure().ToDictionary(x => x.Key.ToString(), x => x.Value);
                form.LoadValidValuesToColumnComboBox(Controls.MaintenanceOrdersReportMatrix.UID, Controls.MaintenanceOrdersReportMatrix.Columns.PMSchedMeterUnit,
                                             uomDictionary);
                // The type, status, priority, schedule type and triggered-by lists come directly
                // from MaintenanceOrderTools as dictionaries.
                var moTypeDictionary = MaintenanceOrderTools.GetMOTypes();
                form.LoadValidValuesToColumnComboBox(Controls.MaintenanceOrdersReportMatrix.UID, Controls.MaintenanceOrdersReportMatrix.Columns.MOType,
                                             moTypeDictionary);
                var moStatusDictionary = MaintenanceOrderTools.GetMOStatuses();
                form.LoadValidValuesToColumnComboBox(Controls.MaintenanceOrdersReportMatrix.UID, Controls.MaintenanceOrdersReportMatrix.Columns.MOStatus,
                                             moStatusDictionary);
                var moPriorityDictionary = MaintenanceOrderTools.GetMOPriorities();
                form.LoadValidValuesToColumnComboBox(Controls.MaintenanceOrdersReportMatrix.UID, Controls.MaintenanceOrdersReportMatrix.Columns.MOPriority,
                                             moPriorityDictionary);
                var pmSchTypDictionary = MaintenanceOrderTools.GetPMScheduleTypes();
                form.LoadValidValuesToColumnComboBox(Controls.MaintenanceOrdersReportMatrix.UID, Controls.MaintenanceOrdersReportMatrix.Columns.PMSchedType,
                                             pmSchTypDictionary);
                var triggByDictionary = MaintenanceOrderTools.GetTriggeredBy();
                form.LoadValidValuesToColumnComboBox(Controls.MaintenanceOrdersReportMatrix.UID, Controls.MaintenanceOrdersReportMatrix.Columns.TriggBy,
                                             triggByDictionary);
            } finally {
                Tools.Memory.ReleaseComObject(items);
            }
        }
        // Takes the one-shot External values, writes them into the header user data sources and
        // loads the report. If no item code was supplied, it does nothing to the form.
        private void SetExternalData(Form form) {
            var miCode = ExternalMiCode;
            var miName = ExternalMiName;
            var pmScheduleCode = ExternalPMScheduleCode;
            var pmScheduleLineCode = ExternalPMScheduleLineCode;
            var pmScheduleLineId = ExternalPMScheduleLineId;
            // All five statics are cleared before the blank check below, so they are consumed even
            // when the method returns early.
            ExternalPMScheduleLineId = ExternalPMScheduleLineCode = ExternalPMScheduleCode = ExternalMiName = ExternalMiCode  = "";
            // A blank or whitespace item code stops the prefill here. Any schedule code, line code
            // or line id that came with it is discarded.
            if (string.IsNullOrWhiteSpace(miCode))
                return;

            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            var miCdUDS = uds.Item(DataSources.UserDataSources.Header.MiCode);
            var miNmUDS = uds.Item(DataSources.UserDataSources.Header.MiName);
            var pmScdCdUDS = uds.Item(DataSources.UserDataSources.Header.PMSchCode);
            var pmScdLnCdUDS = uds.Item(DataSources.UserDataSources.Header.PMSchLnCod);
            var pmScLnIdUDS = uds.Item(DataSources.UserDataSources.Header.PMSchLnId);
            try {
                miCdUDS.ValueEx = miCode;
                miNmUDS.ValueEx = miName;
                pmScdCdUDS.ValueEx = pmScheduleCode;
                pmScdLnCdUDS.ValueEx = pmScheduleLineCode;
                pmScLnIdUDS.ValueEx = pmScheduleLineId;
                // Any failure while prefilling or loading is reported here, so the form still
                // opens, though possibly with partial data.
                LoadMaintenanceOrdersReport(form);
            } catch (Exception e) { CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); } finally {
                // The user data sources and their collections are released in the reverse order
                // from the one in which they were fetched.
                Tools.Memory.ReleaseComObject(pmScLnIdUDS, pmScdLnCdUDS, pmScdCdUDS, miNmUDS, miCdUDS, uds, ds);
            }
        }
        // This method is public and static, so it can reload the report for any form whose header
        // user data sources already hold the filter. It reads MiCode, PMSchCode and PMSchLnId, and
        // it does not read the schedule line code. It has no catch block, so an exception reaches
        // the caller after the form is unfrozen.
        public static void LoadMaintenanceOrdersReport(Form form) {
            form.Freeze(true);
            var items                              = form.Items;
            var mtx                                = items.Item(Controls.MaintenanceOrdersReportMatrix.UID);
            var matrix                             = mtx.Specific as Matrix;
            var commonSetting                      = matrix.CommonSetting;
            var ds                                 = form.DataSources;
            var uds                                = ds.UserDataSources;
            var dt                                 = ds.DataTables;
            var mosRepDt                           = dt.Item(DataSources.DataTables.MaintenanceOrdersReport.UID);
            var rows                               = mosRepDt.Rows;
            var miCode                             = uds.Item(DataSources.UserDataSources.Header.MiCode);
            var miName                             = uds.Item(DataSources.UserDataSources.Header.MiName);
            var pmSchCode                          = uds.Item(DataSources.UserDataSources.Header.PMSchCode);
            var pmSchLineId                        = uds.Item(DataSources.UserDataSources.Header.PMSchLnId);
            // This XML is built alongside the data table. Each Row element gets a 1-based rowNum
            // and a backColor, and the whole document is applied to the matrix after it loads.
            XElement CommonSetting                 = new XElement("CommonSetting");
            XElement Rows                          = new XElement("Rows");
            CommonSetting.Add(Rows);
            try {
                var MICode = miCode.ValueEx;
                var PMSchCode = pmSchCode.ValueEx;
                int MasterMOLineId = 0;
                // TryParse leaves the line id at 0 when the text is empty or not a number. For
                // example, "" gives 0 and "12" gives 12.
                int.TryParse(pmSchLineId.ValueEx, out MasterMOLineId);
                // The rows are cleared before the item code is checked. A blank code therefore
                // still reloads the matrix, which ends up empty, and applies XML with no rows.
                rows.Clear(); 
                if (!string.IsNullOrWhiteSpace(MICode)) {
                    // The first query argument is passed as an empty string. The using block
                    // disposes of the recordset when the loop ends.
                    using (var rs = PlantMaintenanceQueries.GetMaintenanceOrdersForReport("", MICode, PMSchCode, MasterMOLineId)) {
                        var rc = rs.RecordCount;
                        // Each pass reads the current record and calls MoveNext at the end. The
                        // index i is both the zero-based data table row and, plus one, the
                        // displayed row number.
                        for (int i = 0; i < rc; i++) {
                            // The dynamic field values are assigned to typed locals, so a field
                            // whose value cannot convert throws here.
                            int MODocEntry = rs.Fields.Item("DocEntry").Value;
                            int MOLDocEntry = rs.Fields.Item("U_LastMODocEntry").Value;
                            int SourceMODocNum = rs.Fields.Item("SourceMODocNum").Value;
                            string PMSchedule = rs.Fields.Item("U_PMSchedule").Value;
                            // Without a PM schedule, the schedule type column is written as an
                            // empty string for that row.
                            bool showPMSchedule = !string.IsNullOrWhiteSpace(PMSchedule);
                            DateTime TriggerDate = rs.Fields.Item("U_PmSchTriggerDate").Value;
                            int TriggerTime = rs.Fields.Item("U_PmSchTriggerTime").Value;
                            // The trigger date and time are written only for dates after 1 January
                            // 2000. Otherwise both cells are left without a value.
                            bool showTriggDate = (TriggerDate.CompareTo(new DateTime(2000, 1, 1)) > 0);
                            // A row is highlighted only when a schedule code filter is set and the
                            // order's DocEntry equals its U_LastMODocEntry. Highlighted rows get
                            // the first colour value, and all other rows get the second.
                            var selectRow = !string.IsNullOrEmpty(PMSchCode) && MODocEntry == MOLDocEntry;
                            Rows.Add(new XElement("Row", new XAttribute("rowNum", i + 1), new XAttribute("backColor", selectRow ? 10746566 : 15724527)));
                            // Because the rows were cleared above, the row appended here has index
                            // i, which every SetValue below targets.
                            rows.Add();
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.RowNo, i, i + 1);                            
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MODocEntry, i, rs.Fields.Item("DocEntry").Value);                            
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MODocNum, i, rs.Fields.Item("DocNum").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.TemplateMO, i, rs.Fields.Item("U_TemplateMO").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MICode, i, rs.Fields.Item("U_MICode").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MIName, i, rs.Fields.Item("U_MIName").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MIClasCode, i, rs.Fields.Item("U_MIClassCode").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MICatCode, i, rs.Fields.Item("U_MICategoryCode").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.SrcMOEntry, i, rs.Fields.Item("U_SourceMO").Value);
                            // The source order number is shown only when it is positive. For
                            // example, 0 gives "" and 57 gives "57".
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.SrcMONum, i, SourceMODocNum > 0 ? SourceMODocNum.ToString() : "");
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MIExclude, i, rs.Fields.Item("U_MIExclude").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MOType, i, rs.Fields.Item("U_MOType").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MOStatus, i, rs.Fields.Item("U_MOStatus").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MOPriority, i, rs.Fields.Item("U_MOPriority").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MOClasCode, i, rs.Fields.Item("U_MOClassCode").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MOCatCode, i, rs.Fields.Item("U_MOCategoryCode").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.PMSchedule, i, PMSchedule);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.PMSchedType, i, showPMSchedule ? rs.Fields.Item("U_PmSchType").Value : "");
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.PMLineCode, i, rs.Fields.Item("U_LineCode").Value);
                            if (showTriggDate) {
                                mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.TriggDate, i, TriggerDate);
                                // The trigger time is an HHMM integer split into hours and
                                // minutes. For example, 1405 gives "14:05", 930 gives "9:30" and 5
                                // gives "0:05".
                                mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.TriggTime, i, string.Format("{0}:{1:00}", (int)(TriggerTime / 100), (int)(TriggerTime % 100)));
                            }
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.PMSchedEMType, i, rs.Fields.Item("U_PmSchEMType").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.PMSchedMeterUnit, i, rs.Fields.Item("U_PmSchMeterUnit").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.TimeBased, i, rs.Fields.Item("U_PmSchTimeBased").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.MeterBased, i, rs.Fields.Item("U_PmSchMeterBased").Value);
                            mosRepDt.SetValue(DataSources.DataTables.MaintenanceOrdersReport.Columns.TriggBy, i, rs.Fields.Item("U_PmSchTriggeredBy").Value);
                            rs.MoveNext();
                        }
                    }
                }
                // The matrix is filled from the data table first. The colour XML is applied
                // afterwards, once the matrix holds the new rows.
                matrix.LoadFromDataSourceEx();
                commonSetting.UpdateFromXML(CommonSetting.ToString());
            } finally {
                // The unfreeze happens in finally, so the form is never left frozen. The thirteen
                // COM objects are released in reverse order of acquisition.
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(pmSchLineId, pmSchCode, miName, miCode, rows, mosRepDt, dt, uds, ds, commonSetting, matrix, mtx, items);
            }
        }
        // Holds the UIDs of the report matrix and of the six combo columns that SetComboBoxes
        // fills. Header has no members.
        internal class Controls {
            public class Header {
            }

            public class MaintenanceOrdersReportMatrix {
                public const string UID = "MOsRepMtx";

                public class Columns {
                    public const string MOType = "MOType";
                    public const string MOStatus = "MOStatus";
                    public const string MOPriority = "MOPriority";
                    public const string PMSchedType = "PMSchType";
                    public const string PMSchedMeterUnit = "PMSchMUnit";
                    public const string TriggBy = "TriggBy";
                }
            }
        }

        // Holds the UIDs of the five header user data sources that act as the report filter, along
        // with the data table UID and the column names written by LoadMaintenanceOrdersReport.
        // Several data table column names match the matrix column UIDs, such as MOType, PMSchType
        // and PMSchMUnit.
        internal class DataSources {
            public class UserDataSources {
                public class Header {
                    public const string MiCode = "MiCode";
                    public const string MiName = "MiName";
                    public const string PMSchCode = "PMSchCode";
                    public const string PMSchLnCod = "PMSchLnCod";
                    public const string PMSchLnId = "PMSchLnId";
                }
            }
            public class DataTables {
                public class MaintenanceOrdersReport {
                    public const string UID = "MOsRepDt";

                    public class Columns {
                        public const string RowNo = "RowNo";
                        public const string MODocEntry = "MODocEntry";
                        public const string MODocNum = "MODocNum";
                        public const string TemplateMO = "TemplateMO";
                        public const string MICode = "MICode";
                        public const string MIName = "MIName";
                        public const string MIClasCode = "MIClasCode";
                        public const string MICatCode = "MICatCode";
                        public const string SrcMOEntry = "SrcMOEntry";
                        public const string SrcMONum = "SrcMONum";
                        public const string MIExclude = "MIExclude";
                        public const string MOType = "MOType";
                        public const string MOStatus = "MOStatus";
                        public const string MOPriority = "MOPriority";
                        public const string MOClasCode = "MOClasCode";
                        public const string MOCatCode = "MOCatCode";
                        public const string PMSchedule = "PMSchedule";
                        public const string PMSchedType = "PMSchType";
                        public const string PMLineCode = "PMLineCode";
                        public const string TriggDate = "TriggDate";
                        public const string TriggTime = "TriggTime";
                        public const string PMSchedEMType = "PMSchEMTyp";
                        public const string PMSchedMeterUnit = "PMSchMUnit";
                        public const string TimeBased = "TimeBased";
                        public const string MeterBased = "MeterBased";
                        public const string TriggBy = "TriggBy";
                    }
                }
            }
        }

        // ChooseFromLists.Header declares no members.
        internal class ChooseFromLists {
            public class Header {
            }
        }
    }
}
