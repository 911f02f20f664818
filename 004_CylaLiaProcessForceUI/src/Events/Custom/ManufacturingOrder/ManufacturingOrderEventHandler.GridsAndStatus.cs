/*
 * Prepares manufacturing-order grid data and the status combo boxes on an SAP Business One form.
 * FillDynamiclyResourceGrid rewrites an XML snapshot of the resource grid row by row. It turns
 * stored second counts into hours:minutes:seconds text and date plus HHMM pairs into formatted
 * date-time text through DisplayDateTimeString, then looks up resource names in one query.
 * SaveAllDataTables copies three form DataTables into their matching DBDataSources, and
 * ClearAllDataTables empties the same three tables. The status methods clear and refill combo
 * boxes so that, depending on form mode and the status read back from the database, only certain
 * status choices are offered.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Extensions.System.Data;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Forms.ManufacturingOrders;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using DataTable = SAPbouiCOM.DataTable;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.DI;
using CylaLia.Core.Logging;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.ManufacturingOrders;
using CylaLia.ProcessForce.Planner;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Works on the XML form of the grid data: it writes display text into extra cells of each
        /// row and fills the resource-name column from the database. The document is passed by ref
        /// because UpdateDocument takes it by ref.
        /// </summary>
        internal static void FillDynamiclyResourceGrid(ref XDocument dt)
        {
            bool showOcrCodeHeader = false;
            // The joined distribution-code text is built only when some cell in the document
            // belongs to the OcrCodeDS column; otherwise that block is skipped for every row.
            if (dt.Descendants("Cell").Any(p => p.Element("ColumnUid").Value == "OcrCodeDS"))
            {
                showOcrCodeHeader = true;
            }

            Dictionary<string, string> rschNameDictionary = new Dictionary<string, string>();
            foreach (XElement row in dt.Descendants("Row"))
            {
                string rschCode = DataTableDbDataSourceTools.GetCellValue(row, "U_RscCode");
                // Every distinct code becomes a key with an empty name as placeholder. Codes are
                // collected before the empty check below, so a row with no code still adds an
                // empty key. A code that the later query does not find keeps the empty name.
                if (!rschNameDictionary.ContainsKey(rschCode))
                {
                    rschNameDictionary.Add(rschCode, string.Empty);
                }

                // Rows without a resource code get no formatting and keep their display cells as
                // they are.
                if (!string.IsNullOrEmpty(rschCode))
                {
                    #region Dates

                    // Each phase (queue, setup, run, stock) stores a nullable date and a separate
                    // integer time of day in HHMM form, which DisplayDateTimeString combines
                    // later.
                    DateTime? queueStartDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_QueueStartDate");
                    int queueStartTime = DataTableDbDataSourceTools.GetIntValue(row, "U_QueueStartTime");
                    DateTime? queueEndDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_QueueEndDate");
                    int queueEndTime = DataTableDbDataSourceTools.GetIntValue(row, "U_QueueEndTime");

                    DateTime? setupStartDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_SetupStartDate");
                    int setupStartTime = DataTableDbDataSourceTools.GetIntValue(row, "U_SetupStartTime");
                    DateTime? setupEndDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_SetupEndDate");
                    int setupEndTime = DataTableDbDataSourceTools.GetIntValue(row, "U_SetupEndTime");

                    DateTime? runStartDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_RunStartDate");
                    int runStartTime = DataTableDbDataSourceTools.GetIntValue(row, "U_RunStartTime");
                    DateTime? runEndDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_RunEndDate");
                    int runEndTime = DataTableDbDataSourceTools.GetIntValue(row, "U_RunEndTime");

                    DateTime? stockStartDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_StockStartDate");
                    int stockStartTime = DataTableDbDataSourceTools.GetIntValue(row, "U_StockStartTime");
                    DateTime? stockEndDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_StockEndDate");
                    int stockEndTime = DataTableDbDataSourceTools.GetIntValue(row, "U_StockEndTime");
                    #endregion

                    #region Durations
                    // The stored totals are whole seconds. TimeSpan.FromSeconds turns them into
                    // day, hour, minute and second parts for the text below.
                    TimeSpan totalDuration = TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_TotalSeconds")));
                    TimeSpan queueDuration = TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_QueueTotal")));
                    TimeSpan setupDuration = TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_SetupTotal")));
                    TimeSpan runDuration = TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_RunTotal")));
                    TimeSpan stockDuration = TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_StockTotal")));
                    #endregion


                    // Days are folded into hours so totals longer than a day keep counting hours.
                    // For example, 90061 seconds is 1 day 1:01:01 and is shown as "25:01:01".
                    // Minutes and seconds are padded to two digits.
                    string durationTotalSecond = $"{totalDuration.Days * 24 + totalDuration.Hours}:{totalDuration.Minutes:D2}:{totalDuration.Seconds:D2}";
                    string queueTotal = $"{queueDuration.Days * 24 + queueDuration.Hours}:{queueDuration.Minutes:D2}:{queueDuration.Seconds:D2}";
                    string setupTotal = $"{setupDuration.Days * 24 + setupDuration.Hours}:{setupDuration.Minutes:D2}:{setupDuration.Seconds:D2}";
                    string runTotal = $"{runDuration.Days * 24 + runDuration.Hours}:{runDuration.Minutes:D2}:{runDuration.Seconds:D2}";
                    string stockTotal = $"{stockDuration.Days * 24 + stockDuration.Hours}:{stockDuration.Minutes:D2}:{stockDuration.Seconds:D2}";

                    if (showOcrCodeHeader)
                    {
                        string ocrCode = DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode").Trim();
                        string ocrCode2 = DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode2").Trim();
                        string ocrCode3 = DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode3").Trim();
                        string ocrCode4 = DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode4").Trim();
                        string ocrCode5 = DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode5").Trim();
                        // Non-empty codes are joined in order with "; " and empty ones are
                        // skipped, so codes "A", "", "C", "", "" give "A; C". The separator is
                        // added only when something is already in the text.
                        string ocrCodeDS = string.Empty;
                        if(!String.IsNullOrEmpty(ocrCode))
                            ocrCodeDS += ocrCode;
                        if (!String.IsNullOrEmpty(ocrCode2))
                            if(!String.IsNullOrEmpty(ocrCodeDS))
                                ocrCodeDS += "; " + ocrCode2;
                            else
                                ocrCodeDS += ocrCode2;
                        if (!String.IsNullOrEmpty(ocrCode3))
                            if (!String.IsNullOrEmpty(ocrCodeDS))
                                ocrCodeDS += "; " + ocrCode3;
                            else
                                ocrCodeDS += ocrCode3;
                        if (!String.IsNullOrEmpty(ocrCode4))
                            if (!String.IsNullOrEmpty(ocrCodeDS))
                                ocrCodeDS += "; " + ocrCode4;
                            else
                                ocrCodeDS += ocrCode4;
                        if (!String.IsNullOrEmpty(ocrCode5))
                            if (!String.IsNullOrEmpty(ocrCodeDS))
                                ocrCodeDS += "; " + ocrCode5;
                            else
                                ocrCodeDS += ocrCode5;

                        // The result always goes to the OcrCodeDS cell, even when it is empty.
                        DataTableDbDataSourceTools.SetCellValue(row, "OcrCodeDS", ocrCodeDS);
                    }

                    // DisplayDateTimeString returns object, so each result is cast back to string.
                    // A null date yields an empty string.
                    string QueueStart = (string)DisplayDateTimeString(queueStartDate, queueStartTime);
                    string queueEnd = (string)DisplayDateTimeString(queueEndDate, queueEndTime);
                    string setupStart = (string)DisplayDateTimeString(setupStartDate, setupStartTime);
                    string setupEnd = (string)DisplayDateTimeString(setupEndDate, setupEndTime);
                    string runStart = (string)DisplayDateTimeString(runStartDate, runStartTime);
                    string runEnd = (string)DisplayDateTimeString(runEndDate, runEndTime);
                    string stockStart = (string)DisplayDateTimeString(stockStartDate, stockStartTime);
                    string stockEnd = (string)DisplayDateTimeString(stockEndDate, stockEndTime);

                    // Formatted text goes into separate display columns (without the U_ prefix),
                    // so the raw U_ source values in the row stay unchanged.
                    DataTableDbDataSourceTools.SetCellValue(row, "TotalSeconds", durationTotalSecond);
                    DataTableDbDataSourceTools.SetCellValue(row, "QueueTotal", queueTotal);
                    DataTableDbDataSourceTools.SetCellValue(row, "SetupTotal", setupTotal);
                    DataTableDbDataSourceTools.SetCellValue(row, "RunTotal", runTotal);
                    DataTableDbDataSourceTools.SetCellValue(row, "StockTotal", stockTotal);

                    DataTableDbDataSourceTools.SetCellValue(row, "QueueStart", QueueStart);
                    DataTableDbDataSourceTools.SetCellValue(row, "QueueEnd", queueEnd);
                    DataTableDbDataSourceTools.SetCellValue(row, "SetupStart", setupStart);
                    DataTableDbDataSourceTools.SetCellValue(row, "SetupEnd", setupEnd);
                    DataTableDbDataSourceTools.SetCellValue(row, "RunStart", runStart);
                    DataTableDbDataSourceTools.SetCellValue(row, "RunEnd", runEnd);
                    DataTableDbDataSourceTools.SetCellValue(row, "StockStart", stockStart);
                    DataTableDbDataSourceTools.SetCellValue(row, "StockEnd", stockEnd);
                }
            }
            // One query for all collected codes instead of one per row: the dictionary keys are
            // turned into an IN list on U_RscCode in @DORBEFEN_ORSC.
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_ORSC";
            qm.SetSimpleResultFields(new string[] { "U_RscCode", "U_RscName" });
            qm.SetSimpleWhereFields(new string[] { "U_RscCode" });
            using (var res = qm.ExecuteSimpleParameters(string.Empty, QueryManager.GenerateSqlInStatment(rschNameDictionary.Keys)))
            {
                // Rows are walked by RecordCount with MoveNext. Field 0 is U_RscCode and field 1
                // is U_RscName, in the order set in SetSimpleResultFields. The indexer overwrites
                // the empty placeholder name for each code found.
                for (int i = 0; i < res.RecordCount; i++)
                {
                    rschNameDictionary[res.Fields.Item(0).Value] = res.Fields.Item(1).Value;
                    res.MoveNext();
                }
            }

            // Hands the code-to-name map to UpdateDocument with U_RscCode as the lookup column and
            // RresourceName as the target column.
            DataTableDbDataSourceTools.UpdateDocument(ref dt, "U_RscCode", "RresourceName", rschNameDictionary);
        }

        /// <summary>
        /// Builds display text from a date and an HHMM integer. For example, 1430 gives minutes
        /// 1430 % 100 = 30 and hours (1430 - 30) / 100 = 14, so 14:30. Seconds are always zero.
        /// </summary>
        internal static object DisplayDateTimeString(object _startDate, object _starttime)
        {
            // A missing date gives empty text without reading the time at all.
            if (_startDate == null)
                return string.Empty;

            // The date argument must be a boxed DateTime; a non-null DateTime? arrives that way.
            // The time must be convertible to Int32.
            DateTime d = (DateTime)_startDate;
            int iStartTime = Convert.ToInt32(_starttime);
            int minutes = iStartTime % 100;
            int hours = (iStartTime - minutes) / 100;
            // The DateTime constructor throws when hours exceed 23 or minutes exceed 59. For
            // example, a stored time of 2460 gives hour 24 and throws.
            DateTime fvalue = new DateTime(d.Year, d.Month, d.Day, hours, minutes, 0);
            // A default date of 0001-01-01 with time 0 equals DateTime.MinValue and is shown as
            // empty. Any other value is formatted with the configured DateTimeFomrat under the
            // invariant culture, so the text does not depend on the user's locale.
            if (fvalue == DateTime.MinValue || fvalue == DateTime.MaxValue)
                return string.Empty;
            else
                return fvalue.ToString(ConfigurationHolder.Configuration[""].DateTimeFomrat, System.Globalization.CultureInfo.InvariantCulture);

        }

        /// <summary>
        /// Empties the rows of the operation-resource, resource-property and operation-property
        /// DataTables. The DBDataSources they are copied into are not touched.
        /// </summary>
        public static void ClearAllDataTables(Form frm)
        {
            DataTable mrk = frm.DataSources.DataTables.Item("OprRscGrdDT");
            DataTable ResProp = frm.DataSources.DataTables.Item("ResPropDT");
            DataTable OperProp = frm.DataSources.DataTables.Item("OperPrpDT");
            ResProp.Rows.Clear();
            mrk.Rows.Clear();
            OperProp.Rows.Clear();
        }

        /// <summary>
        /// Pushes each grid DataTable into its DBDataSource so the edited rows are stored with the
        /// document. Rows are matched on the listed key columns inside CopyDataTableToDBDataSource.
        /// When clearDataTables is true, each table is emptied only after its own copy.
        /// </summary>
        public static void SaveAllDataTables(Form frm, bool clearDataTables = false)
        {
            #region operations in rounting resources copy
            DataTable mrk = frm.DataSources.DataTables.Item("OprRscGrdDT");
            DBDataSource mr = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR16");
            // Operation-resource rows are matched on routing, operation and routing-operation
            // codes.
            var mrlistOfKeyColumns = new List<string> { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(mrk, mr, mrlistOfKeyColumns);
            if (clearDataTables) mrk.Rows.Clear();
            #endregion

            #region ResourceProperties copy
            DataTable ResProp = frm.DataSources.DataTables.Item("ResPropDT");
            DBDataSource pr = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR17");
            // Resource-property rows are matched on the property code and the resource code of the
            // routing operation, in addition to the operation keys.
            var prlistOfKeyColumns = new List<string> { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode", "U_RtOpRscCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(ResProp, pr, prlistOfKeyColumns);
            if (clearDataTables)
                ResProp.Rows.Clear();
            #endregion

            #region Operation Property copy
            DataTable OperProp = frm.DataSources.DataTables.Item("OperPrpDT");
            DBDataSource op = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR13");
            // Operation-property rows use the operation keys plus the property code, without a
            // resource code.
            var oplistOfKeyColumns = new List<string> { "U_PrpCode", "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OperProp, op, oplistOfKeyColumns);
            if (clearDataTables) OperProp.Rows.Clear();
            #endregion

        }

        /// <summary>
        /// Adds any of the six header status codes that the combo does not hold yet, without
        /// removing existing entries. The current values are read first so that each code is added
        /// only once.
        /// </summary>
        private void UpfillStatusValues(Form frm)
        {
            // Item "9" is the header status combo, the same item FillValedValuesToHeader rebuilds.
            ComboBox cmbMorStatus = (ComboBox)frm.Items.Item("9").Specific;
            List<string> values = new List<string>();

            for (int i = 0; i < cmbMorStatus.ValidValues.Count; i++)
                values.Add(cmbMorStatus.ValidValues.Item(i).Value);

            if (!values.Contains("NS"))
                cmbMorStatus.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
            if (!values.Contains("SC"))
                cmbMorStatus.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
            if (!values.Contains("RL"))
                cmbMorStatus.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
            if (!values.Contains("ST"))
                cmbMorStatus.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
            if (!values.Contains("FI"))
                cmbMorStatus.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
            if (!values.Contains("CL"))
                cmbMorStatus.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
        }

        private void FillValedValuesToHeader(Form form, PItemEvent itemEvent)
        {
            try
            {
                form.Freeze(true);
                ComboBox cmbMorStatus = (form.Items.Item("9").Specific as ComboBox);
                // Old choices are removed first, so the lists below replace what was there instead
                // of adding to it.
                ClearComboBox(cmbMorStatus);
                // Find mode offers all six codes so the user can search by any status.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                {
                    cmbMorStatus.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                    cmbMorStatus.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                    cmbMorStatus.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    cmbMorStatus.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                    cmbMorStatus.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                    cmbMorStatus.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                    return;
                }
                else if (form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // A new order may only start as NS, SC or RL.
                    cmbMorStatus.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                    cmbMorStatus.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                    cmbMorStatus.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                    return;
                }

                // The DocEntry comes from row 0 of the header data source. If it does not parse,
                // TryParse leaves docEntry at 0.
                DBDataSource dbMORDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                int docEntry = 0;
                int.TryParse(dbMORDataSource.GetValue("DocEntry", 0), out docEntry);

                QueryManager qManager = new QueryManager();
                qManager.SimpleTableName = "@DORBEFEN_OMOR";
                qManager.SetSimpleResultFields(new string[] { "U_Status" });
                qManager.SetSimpleWhereFields(new string[] { "DocEntry" });
                string status;
                // The status is read from the database rather than the form, so an unsaved change
                // in the combo does not change which choices are offered. The first row of the
                // recordset is read without moving.
                using (var s = qManager.ExecuteSimpleParameters("", docEntry))
                {
                    status = s.Fields.Item("U_Status").Value;
                }

                // Allowed choices by stored status: NS and SC give NS, SC, RL, FI; RL also adds
                // ST; ST and FI give ST, FI, CL; CL gives FI, CL. Each list includes the current
                // status so it stays selectable.
                switch (status)
                {
                    case "NS":
                        cmbMorStatus.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                        cmbMorStatus.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                        cmbMorStatus.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                        cmbMorStatus.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                        break;
                    case "SC":
                        cmbMorStatus.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                        cmbMorStatus.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                        cmbMorStatus.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                        cmbMorStatus.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                        break;
                    case "RL":
                        cmbMorStatus.ValidValues.Add("NS", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                        cmbMorStatus.ValidValues.Add("SC", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                        cmbMorStatus.ValidValues.Add("RL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                        cmbMorStatus.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                        cmbMorStatus.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                        break;

                    case "ST":
                        cmbMorStatus.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                        cmbMorStatus.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                        cmbMorStatus.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                        break;
                    case "FI":
                        cmbMorStatus.ValidValues.Add("ST", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                        cmbMorStatus.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                        cmbMorStatus.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                        break;
                    case "CL":
                        cmbMorStatus.ValidValues.Add("FI", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                        cmbMorStatus.ValidValues.Add("CL", Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                        break;
                    // An unknown or empty status leaves the combo with no choices.
                    default:
                        break;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the status choices for one row of the Operation matrix before the user opens
        /// its combo. Row 0 or below is not a data row, so the method returns before freezing the
        /// form.
        /// </summary>
        private void FillValedValuesToOperationBefore(Form form, PItemEvent itemEvent)
        {
            if (itemEvent.Row <= 0)
                return;
            form.Freeze(true);
            try
            {
            // Gets the U_Status cell combo of the clicked matrix row.
            var comboBox = (ComboBox)(form.Items.Item("Operation").Specific as Matrix).GetCellSpecific("U_Status", itemEvent.Row);
            ClearComboBox(comboBox);
            // In add mode the whole document is new, so every operation status is offered.
            if (form.Mode == BoFormMode.fm_ADD_MODE)
            {
                comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                return;
            }

            var operationDBDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");

            // Matrix rows count from 1 and data source offsets from 0, hence Row - 1. An empty
            // DocEntry marks a line that has not been saved yet, which gets all four choices.
            var mor = operationDBDataSource.GetValue("DocEntry", itemEvent.Row - 1).Trim();
            if (string.IsNullOrEmpty(mor))
            {
                comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                return;
            }
            var lineNum = operationDBDataSource.GetValue("U_LineNum", itemEvent.Row - 1).Trim();
            var operFromCode = operationDBDataSource.GetValue("U_OprCode", itemEvent.Row - 1).Trim();
            // The stored status is looked up by document entry, line number and operation code of
            // that row.
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_MOR12";
            queryManager.SetSimpleResultFields("U_Status");
            queryManager.SetSimpleWhereFields("DocEntry", "U_LineNum", "U_OprCode");
            String status = null;
            using (var recordset = queryManager.ExecuteSimpleParameters("", mor, lineNum, operFromCode))
            {
                status = recordset.Fields.Item("U_Status").Value;
            }
            // NS offers all four statuses. ST and HO offer ST, HO and FI but not NS. FI offers
            // only FI. A null or unknown status falls to the default and gets all four.
            switch (status)
            {
                case "NS":
                    comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                    comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                    comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                    comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                    break;

                case "ST":
                case "HO":
                    comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                    comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                    comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                    break;
                case "FI":
                    comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                    break;
                default:
                    comboBox.ValidValues.Add("NS", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                    comboBox.ValidValues.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                    comboBox.ValidValues.Add("HO", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                    comboBox.ValidValues.Add("FI", Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                    break;
            }
            }
            finally
            {
                // Unfreezes on every path after the freeze, including the early returns inside the
                // try block.
                form.Freeze(false);
            }
        }
    }
}
