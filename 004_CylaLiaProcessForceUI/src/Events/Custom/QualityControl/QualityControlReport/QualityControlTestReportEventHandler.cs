/*
 * Handles item events on the quality control test report selection form. It keeps the
 * choose-from-list matrices and fields in step with the user's picks, and when the main button is
 * clicked it turns the form's filters into a report. On that click, GetSelectionArgs gathers
 * paired from/to user data sources, the two status fields, the two property data tables and the
 * ticked warehouse rows into one argument object, joining multi-value lists with carriage returns.
 * Those 27 values fill a stored query, and running it returns a row whose TableName column names a
 * results table. That table is read in full and stored under a resource key before the
 * DORBEFEN_QCTR results form is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Resources.QualityControl;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlReport;
using SAPbouiCOM;
using CylaLia.ProcessForce.Model;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlReport
{
    /// <summary>
    /// Ties the handler to the DORBEFEN_QCTREP form type, the same value HandleEvent compares
    /// FormTypeEx against.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTREP")]
    class QualityControlTestReportEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Puts U_Status as the single entry in validatingControls, a list held by the
        /// ApplicationItemEvent base, and sizes the list for that one entry.
        /// </summary>
        public QualityControlTestReportEventHandler()
        {
            validatingControls = new List<string>(1);
            validatingControls.Add("U_Status");
        }

        /// <summary>
        /// Left empty, so item-pressed events do nothing here; the report is started from
        /// OnClickAfter instead.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "1" is the form's main button. Clicking it collects the filters, builds the
            // result table and opens the DORBEFEN_QCTR results form.
            if (itemEvent.ItemUID.Equals("1"))
            {
                Form currentForm = itemEvent.CurrentForm;
                // All filters are read before the query is prepared, and blank fields come back as
                // empty strings rather than null.
                QCTReportSelectorArguments selectionArgs = GetSelectionArgs(currentForm);

                // The query text comes from the GetQCTReportSelector resource, and the names par1
                // to par27 below are what link each value to that text, so adding a filter means
                // changing both.
                QueryManager qm = new QueryManager()
                {
                    CommandText = QueryResourceManager.GetResurce("GetQCTReportSelector")
                };
                qm.AddParameter("par1", selectionArgs.FromItemCode);
                qm.AddParameter("par2", selectionArgs.ToItemCode);
                // Warehouses, item properties and test properties are each passed as one string
                // holding several codes separated by carriage returns, built by AddValue, rather
                // than as separate parameters.
                qm.AddParameter("par3", selectionArgs.Warehouses);
                qm.AddParameter("par4", selectionArgs.ItemProperties);
                qm.AddParameter("par5", selectionArgs.TestProperties);
                qm.AddParameter("par6", selectionArgs.BatchFrom);
                qm.AddParameter("par7", selectionArgs.BatchTo);
                qm.AddParameter("par8", selectionArgs.CreatedDateFrom);
                qm.AddParameter("par9", selectionArgs.CreatedDateTo);
                qm.AddParameter("par10", selectionArgs.StartedDateFrom);
                qm.AddParameter("par11", selectionArgs.StartedDateTo);
                qm.AddParameter("par12", selectionArgs.OnHoldDateFrom);
                qm.AddParameter("par13", selectionArgs.OnHoldDateTo);
                qm.AddParameter("par14", selectionArgs.WaitingNCMRDateFrom);
                qm.AddParameter("par15", selectionArgs.WaitingNCMRDateTo);
                qm.AddParameter("par16", selectionArgs.ClosedDateFrom);
                qm.AddParameter("par17", selectionArgs.ClosedDateTo);
                qm.AddParameter("par18", selectionArgs.PassFailDateFrom);
                qm.AddParameter("par19", selectionArgs.PassFailDateTo);
                qm.AddParameter("par20", selectionArgs.LotNumberFrom);
                qm.AddParameter("par21", selectionArgs.LotNumberTo);
                qm.AddParameter("par22", selectionArgs.MfrNumberFrom);
                qm.AddParameter("par23", selectionArgs.MfrNumberTo);
                qm.AddParameter("par24", selectionArgs.SnNumberFrom);
                qm.AddParameter("par25", selectionArgs.SnNumberTo);
                // Statuses and test statuses are the values of the U_Status and U_TStatus user
                // data sources as they stand, or empty when blank.
                qm.AddParameter("par26", selectionArgs.Statuses);
                qm.AddParameter("par27", selectionArgs.TestStatuses);

                // The prepared SQL is executed by CreateSelectorTable, and what it yields is a
                // table name, not the report rows.
                string query = qm.GetPreparedSQL();
                string tableName = CreateSelectorTable(query);

                // A second recordset reads the whole results table, with the returned name wrapped
                // in double quotes so it is used as a quoted identifier exactly as given.
                SAPRecordset rs = QueryManager.CreateSAPRecordset(string.Empty);
                rs.DoQuery($"SELECT * FROM \"{tableName}\"");

                // The recordset is stored under the getQCTRepData key before the DORBEFEN_QCTR
                // form is loaded, so it is already in place when that form opens.
                FormDataHolder.SetResource("getQCTRepData", "getQCTRepData", rs);

                string formUID = FormDispatcher.Dispatch("DORBEFEN_QCTR").LoadForm(null).UniqueID;
            }
        }

        /// <summary>
        /// Routes a choose-from-list result by its UID. The two property lists rewrite a data table
        /// and reload their matrix. Every other list writes one field of the first selected row
        /// into the user data source named after the item that opened the list.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            Form currentForm = itemEvent.CurrentForm;

            // Each picked property becomes one row of itemPrpDT, copying U_PrpName and U_PrpCode.
            // For example, three selected properties give rows 0, 1 and 2 and replace whatever
            // list was there before.
            if (chooseFromListEvent.ChooseFromListUID == "CFL_ItemProp")
            {
                Matrix prpMatrix = (currentForm.Items.Item("ItPropMtx").Specific as Matrix);
                DataTable dtDataSourceProp = itemEvent.CurrentForm.DataSources.DataTables.Item("itemPrpDT");
                // SelectedObjects is null when the list closes without a selection, and returning
                // here leaves the rows already shown untouched.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                {
                    return;
                }
                // The data table is cleared whenever it holds rows. New rows
                // are then written from index 0, one row per selected property.
                if (dtDataSourceProp.Rows.Count > 0)
                {
                    dtDataSourceProp.Rows.Clear();
                }
                DataTable cflProps = itemEvent.CFL_Event.SelectedObjects;
                for (int i = 0; i < cflProps.Rows.Count; i++)
                {
                    // Rows.Add appends at index i because the table was emptied first, so SetValue
                    // with the same index writes into the new row.
                    dtDataSourceProp.Rows.Add();
                    dtDataSourceProp.SetValue("itmNamCol", i, cflProps.GetValue("U_PrpName", i));
                    dtDataSourceProp.SetValue("itmCodCol", i, cflProps.GetValue("U_PrpCode", i));
                }
                // The matrix shows the data table's new rows only after LoadFromDataSource is
                // called.
                prpMatrix.LoadFromDataSource();
                return;
            }

            if (chooseFromListEvent.ChooseFromListUID == "CFL_TestProp")
            {
                // Test property picks go to testPrpDT and the TsPropMtx matrix, copying
                // U_TestPrpName and U_TestPrpCode.
                Matrix prpMatrix = (currentForm.Items.Item("TsPropMtx").Specific as Matrix);
                DataTable dtDataSourceProp = itemEvent.CurrentForm.DataSources.DataTables.Item("testPrpDT");
                if (itemEvent.CFL_Event.SelectedObjects == null)
                {
                    return;
                }
                // Same rule as the item property list: the table is cleared whenever it
                // holds rows, and rows are filled from index 0.
                if (dtDataSourceProp.Rows.Count > 0)
                {
                    dtDataSourceProp.Rows.Clear();
                }
                DataTable cflProps = itemEvent.CFL_Event.SelectedObjects;
                for (int i = 0; i < cflProps.Rows.Count; i++)
                {
                    dtDataSourceProp.Rows.Add();
                    dtDataSourceProp.SetValue("prpNamCol", i, cflProps.GetValue("U_TestPrpName", i));
                    dtDataSourceProp.SetValue("prpCodCol", i, cflProps.GetValue("U_TestPrpCode", i));
                }
                prpMatrix.LoadFromDataSource();
                return;
            }

            // Every other list fills a single field; with no selection, the field keeps its
            // current value.
            var sourceDT = chooseFromListEvent?.SelectedObjects;
            if (sourceDT != null)
            {
                // ItemUidToDbFieldMapping tells which column of the selection to read for this
                // item. Only row 0 is read, so when several rows are picked only the first is
                // used.
                var sourceColumn = sourceDT.GetValue(QualityControlTestReport.ItemUidToDbFieldMapping[chooseFromListEvent.ItemUID], 0);
                // The user data source is looked up by the same UID as the item that opened the
                // list, so each such field needs a user data source of that name.
                var userDataSource = GetUserDataSourceByItemUid($"{chooseFromListEvent.ItemUID}", currentForm);
                // Non-string values such as numbers are converted with ToString before being
                // written to ValueEx.
                userDataSource.ValueEx = sourceColumn is string ? sourceColumn : sourceColumn.ToString();

            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events are handled only for the DORBEFEN_QCTREP selection form.
            return (itemEvent.FormTypeEx == "DORBEFEN_QCTREP");
        }

        /// <summary>
        /// Returns the user data source with the given UID from the form's user data sources.
        /// </summary>
        private UserDataSource GetUserDataSourceByItemUid(string userDataSourceUid, Form form)
        {
            return form.DataSources.UserDataSources.Item(userDataSourceUid);
        }

        /// <summary>
        /// Runs the prepared selector query and reads TableName from the recordset's current row,
        /// which after DoQuery is the first. The recordset is disposed by the using block before
        /// the name is returned.
        /// </summary>
        private string CreateSelectorTable(string query)
        {
            string tableName = string.Empty;
            using (var rs = QueryManager.CreateSAPRecordset(string.Empty))
            {
                rs.DoQuery(query);

                tableName = rs.Fields.Item("TableName").Value;
            }
            return tableName;
        }

        /// <summary>
        /// Builds the argument object from the form. Each range is read as a from/to pair through
        /// GetItemsValue. A null or empty side is replaced by defaultDate on the from side or
        /// fieldValue on the to side; both are empty strings, so a blank side never reaches the
        /// query as null.
        /// </summary>
        private QCTReportSelectorArguments GetSelectionArgs(Form form)
        {
            var defaultDate = string.Empty;

            var fieldValue = string.Empty;

            var selectionArgs = new QCTReportSelectorArguments();

            // The creDate template expands to two user data sources. For example, a filled
            // from-date and a blank to-date give CreatedDateFrom set and CreatedDateTo empty.
            var createdDateRange = GetItemsValue(form, "creDate");
            if (string.IsNullOrEmpty(createdDateRange.Item1))
                selectionArgs.CreatedDateFrom = defaultDate;
            else
                selectionArgs.CreatedDateFrom = createdDateRange.Item1;

            if (string.IsNullOrEmpty(createdDateRange.Item2))
                selectionArgs.CreatedDateTo = fieldValue;
            else
                selectionArgs.CreatedDateTo = createdDateRange.Item2;

            var startedDateRange = GetItemsValue(form, "stDate");
            if (string.IsNullOrEmpty(startedDateRange.Item1))
                selectionArgs.StartedDateFrom = defaultDate;
            else
                selectionArgs.StartedDateFrom = startedDateRange.Item1;

            if (string.IsNullOrEmpty(startedDateRange.Item2))
                selectionArgs.StartedDateTo = fieldValue;
            else
                selectionArgs.StartedDateTo = startedDateRange.Item2;

            var onHoldDateRange = GetItemsValue(form, "oHDate");
            if (string.IsNullOrEmpty(onHoldDateRange.Item1))
                selectionArgs.OnHoldDateFrom = defaultDate;
            else
                selectionArgs.OnHoldDateFrom = onHoldDateRange.Item1;

            if (string.IsNullOrEmpty(onHoldDateRange.Item2))
                selectionArgs.OnHoldDateTo = fieldValue;
            else
                selectionArgs.OnHoldDateTo = onHoldDateRange.Item2;

            var closedDateRange = GetItemsValue(form, "clDate");
            if (string.IsNullOrEmpty(closedDateRange.Item1))
                selectionArgs.ClosedDateFrom = defaultDate;
            else
                selectionArgs.ClosedDateFrom = closedDateRange.Item1;

            if (string.IsNullOrEmpty(closedDateRange.Item2))
                selectionArgs.ClosedDateTo = fieldValue;
            else
                selectionArgs.ClosedDateTo = closedDateRange.Item2;

            var waitingDateRange = GetItemsValue(form, "wNCDate");
            if (string.IsNullOrEmpty(waitingDateRange.Item1))
                selectionArgs.WaitingNCMRDateFrom = defaultDate;
            else
                selectionArgs.WaitingNCMRDateFrom = waitingDateRange.Item1;

            if (string.IsNullOrEmpty(waitingDateRange.Item2))
                selectionArgs.WaitingNCMRDateTo = fieldValue;
            else
                selectionArgs.WaitingNCMRDateTo = waitingDateRange.Item2;

            var passfailDateRange = GetItemsValue(form, "pfDate");
            if (string.IsNullOrEmpty(passfailDateRange.Item1))
                selectionArgs.PassFailDateFrom = defaultDate;
            else
                selectionArgs.PassFailDateFrom = passfailDateRange.Item1;

            if (string.IsNullOrEmpty(passfailDateRange.Item2))
                selectionArgs.PassFailDateTo = fieldValue;
            else
                selectionArgs.PassFailDateTo = passfailDateRange.Item2;

            // Item codes, batches, lot, mfr and serial numbers follow the same pair pattern as the
            // dates, including the defaultDate fallback on their from side.
            var itemCodeRange = GetItemsValue(form, "itemCode");
            if (string.IsNullOrEmpty(itemCodeRange.Item1))
                selectionArgs.FromItemCode = defaultDate;
            else
                selectionArgs.FromItemCode = itemCodeRange.Item1;

            if (string.IsNullOrEmpty(itemCodeRange.Item2))
                selectionArgs.ToItemCode = fieldValue;
            else
                selectionArgs.ToItemCode = itemCodeRange.Item2;

            var batchNumberRange = GetItemsValue(form, "batch");
            if (string.IsNullOrEmpty(batchNumberRange.Item1))
                selectionArgs.BatchFrom = defaultDate;
            else
                selectionArgs.BatchFrom = batchNumberRange.Item1;

            if (string.IsNullOrEmpty(batchNumberRange.Item2))
                selectionArgs.BatchTo = fieldValue;
            else
                selectionArgs.BatchTo = batchNumberRange.Item2;

            var lotNumberRange = GetItemsValue(form, "lotNo");
            if (string.IsNullOrEmpty(lotNumberRange.Item1))
                selectionArgs.LotNumberFrom = defaultDate;
            else
                selectionArgs.LotNumberFrom = lotNumberRange.Item1;

            if (string.IsNullOrEmpty(lotNumberRange.Item2))
                selectionArgs.LotNumberTo = fieldValue;
            else
                selectionArgs.LotNumberTo = lotNumberRange.Item2;

            var mfrNumberRange = GetItemsValue(form, "mfrNo");
            if (string.IsNullOrEmpty(mfrNumberRange.Item1))
                selectionArgs.MfrNumberFrom = defaultDate;
            else
                selectionArgs.MfrNumberFrom = mfrNumberRange.Item1;

            if (string.IsNullOrEmpty(mfrNumberRange.Item2))
                selectionArgs.MfrNumberTo = fieldValue;
            else
                selectionArgs.MfrNumberTo = mfrNumberRange.Item2;

            var snNumberRange = GetItemsValue(form, "snNo");
            if (string.IsNullOrEmpty(snNumberRange.Item1))
                selectionArgs.SnNumberFrom = defaultDate;
            else
                selectionArgs.SnNumberFrom = snNumberRange.Item1;

            if (string.IsNullOrEmpty(snNumberRange.Item2))
                selectionArgs.SnNumberTo = fieldValue;
            else
                selectionArgs.SnNumberTo = snNumberRange.Item2;

            // Status values are read through Value, unlike the range fields, which use ValueEx.
            if (string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("U_Status").Value))
                selectionArgs.Statuses = string.Empty;
            else
                selectionArgs.Statuses = form.DataSources.UserDataSources.Item("U_Status").Value;

            if (string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("U_TStatus").Value))
                selectionArgs.TestStatuses = string.Empty;
            else
                selectionArgs.TestStatuses = form.DataSources.UserDataSources.Item("U_TStatus").Value;

            // Property codes come from the data tables that OnChooseFromListAfter fills, so they
            // match the last list selection.
            selectionArgs.ItemProperties = GetItemPropsCollection(form);
            selectionArgs.TestProperties = GetTestPropsCollection(form);

            // Only ticked warehouses are joined. For example, with codes 01 and 05 ticked,
            // Warehouses becomes 01, a carriage return, then 05; with none ticked it is empty.
            var whsList = GetWarehouseCollection(form);
            if (whsList.Count > 0)
            {
                var warehouseSb = new StringBuilder();
                whsList.ForEach(s => AddValue(warehouseSb, s));
                selectionArgs.Warehouses = warehouseSb.ToString();
            }
            else
            {
                selectionArgs.Warehouses = string.Empty;
            }

            return selectionArgs;
        }

        /// <summary>
        /// Appends FromSuffix and ToSuffix to the template to name two user data sources and
        /// returns their ValueEx values, from as Item1 and to as Item2.
        /// </summary>
        private Tuple<string, string> GetItemsValue(Form form, string itemUidTemplate)
        {
            var fromItemUid = $"{itemUidTemplate}{QualityControlTestReport.FromSuffix}";
            var toItemUid = $"{itemUidTemplate}{QualityControlTestReport.ToSuffix}";

            var fromSource = form.DataSources.UserDataSources.Item(fromItemUid);
            var toSource = form.DataSources.UserDataSources.Item(toItemUid);

            var fromValue = fromSource.ValueEx;
            var toValue = toSource.ValueEx;

            return new Tuple<string, string>(fromValue, toValue);
        }

        /// <summary>
        /// Puts a carriage return before every value except the first. For example, A, B and C
        /// become A\rB\rC. An empty value still adds its separator when it is not first.
        /// </summary>
        private void AddValue(StringBuilder valueList, string value)
        {
            if (valueList.Length > 0)
                valueList.Append("\r");

            valueList.Append(value);
        }

        /// <summary>
        /// Walks every row of whsDataTable and keeps WhsCode where the Select cell is checked. The
        /// two cell collections share row indexes, so whIndex pairs each flag with its code.
        /// </summary>
        private List<string> GetWarehouseCollection(Form form)
        {
            var warehouseList = new List<string>();
            var dataTable = form.DataSources.DataTables.Item("whsDataTable");
            var selectDataCells = dataTable.Columns.Item("Select").Cells;
            var columnDataCells = dataTable.Columns.Item("WhsCode").Cells;
            int whCount = selectDataCells.Count;

            for (var whIndex = 0; whIndex < whCount; whIndex++)
            {
                var value = selectDataCells.Item(whIndex).Value;
                // The comparison is exact and case-sensitive, so any other flag value, including
                // an empty one, leaves that warehouse out.
                if (value == "Y")
                {
                    var warehouseValue = columnDataCells.Item(whIndex).Value;
                    warehouseList.Add(warehouseValue);
                }
            }

            return warehouseList;
        }

        /// <summary>
        /// Collects prpCodCol from every row of testPrpDT in row order and joins the codes with
        /// AddValue; an empty table gives an empty string.
        /// </summary>
        private string GetTestPropsCollection(Form form)
        {
            string result;
            var propertyList = new List<string>();
            var dataSource = form.DataSources.DataTables.Item("testPrpDT");

            for (int i = 0; i < dataSource.Rows.Count; i++)
            {
                var itemCode = dataSource.GetValue("prpCodCol", i);
                propertyList.Add(itemCode);
            }

            if (propertyList.Count > 0)
            {
                StringBuilder warehouseSb = new StringBuilder();
                propertyList.ForEach(s => AddValue(warehouseSb, s));
                result = warehouseSb.ToString();
            }
            else
            {
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Works the same way as GetTestPropsCollection, but over itemPrpDT and its itmCodCol
        /// column.
        /// </summary>
        private string GetItemPropsCollection(Form form)
        {
            string result;
            var propertyList = new List<string>();

            var dataSource = form.DataSources.DataTables.Item("itemPrpDT");
            for (int i = 0; i < dataSource.Rows.Count; i++)
            {
                var itemCode = dataSource.GetValue("itmCodCol", i);
                propertyList.Add(itemCode);
            }

            if (propertyList.Count > 0)
            {
                StringBuilder warehouseSb = new StringBuilder();
                propertyList.ForEach(s => AddValue(warehouseSb, s));
                result = warehouseSb.ToString();
            }
            else
            {
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Joins every cell of the code column of the given data table in the same way, separated
        /// by carriage returns, or returns an empty string when the column has no cells.
        /// </summary>
        private string GetItemPropertiesCollection(SAPbouiCOM.DataTable dt)
        {
            string result;
            var propertyList = new List<string>();

            var propeCodeColumn = dt.Columns.Item("code").Cells;
            int propsCount = propeCodeColumn.Count;

            for (var propsIndex = 0; propsIndex < propsCount; propsIndex++)
            {
                var value = propeCodeColumn.Item(propsIndex).Value;
                propertyList.Add(value);
            }

            if (propertyList.Count > 0)
            {
                StringBuilder warehouseSb = new StringBuilder();
                propertyList.ForEach(s => AddValue(warehouseSb, s));
                result = warehouseSb.ToString();
            }
            else
            {
                result = string.Empty;
            }

            return result;
        }
    }
}
