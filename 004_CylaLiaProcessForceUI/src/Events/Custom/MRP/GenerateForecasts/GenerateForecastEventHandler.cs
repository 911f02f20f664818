/*
 * Drives a dialog form that collects selection criteria and loads matching item, revision and
 * warehouse rows into a forecast on another open form. The user picks a search mode in a combo
 * box, which switches the visible pane. Choose-from-list results fill range fields, and a matrix
 * of warehouses can be ticked one by one or all at once through its header. On pressing item "1",
 * the criteria are read into a dictionary and turned into SQL from templates in Queries. The query
 * is run, duplicate rows are removed, and the result is written into the parent form named in the
 * "ParentForm" user data source. Closing the dialog clears "GenForm" on that parent; every COM
 * object obtained along the way is released in a finally block, children before the objects they
 * came from.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.GenerateForecasts
{
    /// <summary>
    /// Event handler bound to the "DORBEFEN_GenForcst" form type; HandleEvent applies the same
    /// string as a filter on each incoming event.
    /// </summary>
    [EnableEvent("DORBEFEN_GenForcst")]
    internal class GenerateForecastEventHandler : ApplicationItemEvent
    {
        public GenerateForecastEventHandler()
        {
        }

        /// <summary>
        /// After the dialog closes, finds the parent form through the UID stored in "ParentForm"
        /// and blanks that form's "GenForm" user data source.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    var dataSources = form.DataSources;
                    try
                    {
                        var dataSourcesUD = dataSources.UserDataSources;
                        var udsParentForm = dataSourcesUD.Item("ParentForm");
                        try
                        {
                            // An empty UID means there is no parent to update, so only the
                            // dialog's own objects are released.
                            string parentFormUID = udsParentForm.ValueEx;
                            if (!string.IsNullOrEmpty(parentFormUID))
                            {
                                Form parentForm = null;
                                try
                                {
                                    // Forms.Item throws when no open form has this UID, for
                                    // example if the parent was closed first. The catch turns that
                                    // into a silent return instead of an error on close.
                                    parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                                }
                                catch
                                {
                                    return;
                                }
                                if (parentForm == null) return;

                                var parentDataSources = parentForm.DataSources;
                                try
                                {
                                    var parentDataSourcesUD = parentDataSources.UserDataSources;
                                    var udsGenForm = parentDataSourcesUD.Item("GenForm");
                                    try
                                    {
                                        udsGenForm.ValueEx = "";
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(udsGenForm);
                                        Memory.ReleaseComObject(parentDataSourcesUD);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(parentDataSources);
                                    // Unfreezing sits in the finally block, so the parent is
                                    // unfrozen even when reading or writing "GenForm" throws.
                                    parentForm.Freeze(false);
                                }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(udsParentForm);
                            Memory.ReleaseComObject(dataSourcesUD);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Keeps the visible pane in step with the "SelItemCmb" combo, whose choice is read back
        /// from the "SelectBy" user data source.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "SelItemCmb")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        var dataSources = form.DataSources;
                        try
                        {

                            var dataSourceUD = dataSources.UserDataSources;
                            var udsSelectBy = dataSourceUD.Item("SelectBy");
                            try
                            {
                                // "I", "V" and "W" map to panes 1, 2 and 3, the same codes
                                // GetQuery uses to choose a query builder. Any other value falls
                                // back to pane 1.
                                switch (udsSelectBy.ValueEx)
                                {
                                    case "I":
                                        form.PaneLevel = 1;
                                        break;

                                    case "V":
                                        form.PaneLevel = 2;
                                        break;

                                    case "W":
                                        form.PaneLevel = 3;
                                        break;

                                    default:
                                        form.PaneLevel = 1;
                                        break;
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(udsSelectBy);
                                Memory.ReleaseComObject(dataSourceUD);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before the default action of item "1". It validates and copies data first and
        /// cancels the action with SetBubbleEvent(false) whenever nothing was transferred.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        var conditions = GetConditions(form);
                        // GetQuery returns an empty string for an unknown "SelectBy" value. That
                        // case is reported with the same no-results message as an empty result
                        // set.
                        var sql = GetQuery(conditions);
                        if (string.IsNullOrEmpty(sql))
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_GenerateForecast_ThereAreNoMatchingResults");
                            return;
                        }
                        var data = GetData(sql);
                        if (data.Count == 0)
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_GenerateForecast_ThereAreNoMatchingResults");
                            return;
                        }

                        // After the check for an empty result, one default-constructed ForecastRow
                        // is appended. CopyData therefore always receives at least two rows.
                        data.Add(new ForecastRow());

                        try
                        {
                            // A copy failure is shown on the status bar with the exception text,
                            // and the default action is cancelled, so the dialog and its criteria
                            // stay as they are.
                            CopyData(form, data);
                        }
                        catch (Exception ex)
                        {
                            SetBubbleEvent(false);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_GenerateForecast_AnErrorOccuredWhileDataWasCoping", ex.Message);
                            return;
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles clicks in the "Checked" column of "WhsMtx" by editing the "WhsData" data table.
        /// The form is frozen while the table changes.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "WhsMtx" && itemEvent.ColUID == "Checked")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        var dataSources = form.DataSources;
                        var dataTables = dataSources.DataTables;
                        var dataTable = dataTables.Item("WhsData");
                        var dataRows = dataTable.Rows;
                        try
                        {
                            form.Freeze(true);
                            int count = dataRows.Count;
                            // Row 0 is the column header. Clicking it unchecks every row if all
                            // rows are currently "Y" and checks every row otherwise. For example,
                            // rows Y, N, Y give false from GetCheckingStatus, so all three become
                            // "Y".
                            if (itemEvent.Row == 0)
                            {
                                var value = GetCheckingStatus(dataTable, dataRows) ? "N" : "Y";
                                for (int i = 0; i < count; i++)
                                {
                                    dataTable.SetValue("Checked", i, value);
                                }

                                var items = form.Items;
                                var item = items.Item("WhsMtx");
                                var matrix = item.Specific as Matrix;
                                try
                                {
                                    // Only the header path reloads the matrix from the table, so
                                    // the mass change becomes visible. It returns straight away,
                                    // and the finally blocks still unfreeze and release.
                                    matrix.LoadFromDataSourceEx(false);
                                    return;
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(matrix);
                                    Memory.ReleaseComObject(item);
                                    Memory.ReleaseComObject(items);
                                }
                            }
                            // Matrix rows are 1-based while table rows are 0-based. A row number
                            // past the table size is ignored, and matrix row 3 maps to table row
                            // 2.
                            if (itemEvent.Row > count)
                            {
                                return;
                            }
                            int row = itemEvent.Row - 1;
                            var cellValue = dataTable.GetValue("Checked", row);
                            if (cellValue == "Y")
                            {
                                dataTable.SetValue("Checked", row, "N");
                            }
                            else
                            {
                                dataTable.SetValue("Checked", row, "Y");
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(dataRows);
                            Memory.ReleaseComObject(dataTable);
                            Memory.ReleaseComObject(dataTables);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a choose-from-list closes, copies the first selected value into the matching range
        /// field. Nothing is written when the selection is null or has no rows.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var cflEvent = itemEvent.CFL_Event;
                var dataTable = cflEvent.SelectedObjects;
                try
                {
                    if (dataTable != null)
                    {
                        var rows = dataTable.Rows;
                        try
                        {
                            if (rows.Count > 0)
                            {
                                SetUserDataSource(form, cflEvent.ChooseFromListUID, ref dataTable);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(rows);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms whose type is "DORBEFEN_GenForcst" are accepted for this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return (itemEvent.FormTypeEx == ("DORBEFEN_GenForcst"));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when every row's "Checked" value is neither empty nor "N". It stops at
        /// the first such row. An empty table yields true, so a header click on it writes nothing.
        /// </summary>
        private bool GetCheckingStatus(SAPbouiCOM.DataTable data, SAPbouiCOM.DataRows rows)
        {
            bool isChecked = true;
            int rowsCount = rows.Count;
            for (int i = 0; i < rowsCount; i++)
            {
                string checkedValue = data.GetValue("Checked", i).ToString();
                if ((string.IsNullOrEmpty(checkedValue) || checkedValue == "N"))
                {
                    isChecked = false;
                    break;
                }
            }
            return isChecked;
        }

        /// <summary>
        /// Pushes the query result into the parent form. It rebuilds a forecast document from that
        /// form's current state, hands it to ForecastDataManager, and lets the manager write the
        /// rows under the forecast's U_ForecastCode.
        /// </summary>
        private void CopyData(SAPbouiCOM.Form form, List<ForecastRow> data)
        {
            var dataSources = form.DataSources;
            try
            {

                var dataSourceUD = dataSources.UserDataSources;
                var udsParentForm = dataSourceUD.Item("ParentForm");
                try
                {
                    string parentFormUID = udsParentForm.ValueEx;
                    // With no stored parent UID, or a parent that can no longer be found, the
                    // method returns quietly. OnItemPressedBefore then lets the default action go
                    // ahead.
                    if (string.IsNullOrEmpty(parentFormUID)) return;
                    Form parentForm = null;
                    try
                    {
                        parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                    }
                    catch
                    {
                        return;
                    }
                    if (parentForm == null) return;

                    try
                    {
                        // The parent stays frozen while many rows are written. The finally block
                        // unfreezes it even if loading or the data manager throws; the exception
                        // then reaches OnItemPressedBefore's error message.
                        parentForm.Freeze(true);
                        // The document is created with empty arguments and then filled from the
                        // parent form. Initialize must run before LoadGeneratedForecastData,
                        // because the manager needs the forecast first.
                        IForecast forecast = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Forecast);
                        forecast.LoadFromForm(parentForm);
                        var dataManager = new ForecastDataManager("");
                        dataManager.Initialize(forecast);
                        dataManager.LoadGeneratedForecastData(forecast.U_ForecastCode, parentForm, data);
                        ForecastDataManager.ResetPercentage(parentForm);
                        // A form in view or add mode keeps its mode. Any other mode is switched to
                        // update mode, so the loaded rows count as a pending change to be saved.
                        if (parentForm.Mode != BoFormMode.fm_VIEW_MODE && parentForm.Mode != BoFormMode.fm_ADD_MODE)
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        parentForm.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(udsParentForm);
                    Memory.ReleaseComObject(dataSourceUD);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Runs the SQL and builds one ForecastRow per distinct item, revision and warehouse
        /// combination. The order of first appearance is kept.
        /// </summary>
        private List<ForecastRow> GetData(string sql)
        {
            var data = new Dictionary<string, ForecastRow>();
            var qm = new QueryManager();
            qm.CommandText = sql;
            using (var recordSet = qm.Execute(""))
            {
                int count = recordSet.RecordCount;
                // An empty result returns an empty list at once; OnItemPressedBefore treats that
                // as no matching results.
                if (count == 0) return data.Values.ToList();
                for (int i = 0; i < count; i++)
                {
                    var itemCode = recordSet.Fields.Item("ItemCode").Value;
                    var itemName = recordSet.Fields.Item("ItemName").Value;
                    var groupCode = recordSet.Fields.Item("ItemGroupCode").Value.ToString();
                    var revisionCode = recordSet.Fields.Item("RevisionCode").Value;
                    var revisionName = recordSet.Fields.Item("RevisionName").Value;
                    var whsCode = recordSet.Fields.Item("WarehouseCode").Value;
                    var itemCodeStr = Convert.ToString(itemCode);
                    // Rows with an empty item code or revision code are skipped, but MoveNext
                    // below still advances past them.
                    if (!string.IsNullOrEmpty(itemCodeStr) && !string.IsNullOrEmpty(revisionCode))
                    {
                        // The key joins the three codes with underscores, so item "A1", revision
                        // "R2" and warehouse "01" give "A1_R2_01". A later row with the same key
                        // is dropped and the first one wins.
                        string key = string.Format("{0}_{1}_{2}", itemCodeStr, revisionCode, whsCode);
                        if (!data.ContainsKey(key))
                        {
                            data.Add(key, new ForecastRow(itemCode, itemName, groupCode, revisionCode, revisionName, whsCode));
                        }
                    }
                    recordSet.MoveNext();
                }
            }
            return data.Values.ToList();
        }

        /// <summary>
        /// Chooses a query builder from the "SelectBy" code, the same code that drives the pane
        /// switch in OnComboSelectAfter.
        /// </summary>
        private string GetQuery(Dictionary<string, string> conditions)
        {
            var searchCriterias = conditions["SelectBy"];
            switch (searchCriterias)
            {
                case "I":
                    return GetItemsQuery(conditions);

                case "V":
                    return GetVendorQuery(conditions);

                case "W":
                    return GetWarehouseQuery(conditions);
            }
            return "";
        }

        /// <summary>
        /// Fills the warehouse template with the from and to codes as {0} and {1}. The optional
        /// ticked-warehouse filter goes into {2}, or an empty string when no warehouse is ticked.
        /// </summary>
        private string GetWarehouseQuery(Dictionary<string, string> conditions)
        {
            string whsFrom = conditions["WhsFrom"];
            string whsTo = conditions["WhsTo"];
            StringBuilder sb = new StringBuilder();
            string whsCodes = conditions["WhsData"];
            if (!string.IsNullOrEmpty(whsCodes))
            {
                sb.AppendLine(string.Format(Queries.WarehousesCondition, whsCodes));
            }
            return string.Format(Queries.GetWarehouses, whsFrom, whsTo, sb.ToString());
        }

        /// <summary>
        /// Builds the vendor query in the same way. A vendor group of "-1" or empty adds no group
        /// filter. The template used depends on what
        /// OrderRecommendationDataTransferer.CheckDuplicateForItemVendor returns.
        /// </summary>
        private string GetVendorQuery(Dictionary<string, string> conditions)
        {
            string vendorFrom = conditions["VenFrom"];
            string vendorTo = conditions["VenTo"];
            string vendorGroup = conditions["VenGroup"];
            StringBuilder sb = new StringBuilder();
            // Each optional condition is appended on its own line. All of them are passed together
            // as the third format argument, so the templates must take three placeholders.
            if (!string.IsNullOrEmpty(vendorGroup) && vendorGroup != "-1")
            {
                sb.AppendLine(string.Format(Queries.VendorGroupCondition, vendorGroup));
            }
            string whsCodes = conditions["WhsData"];
            if (!string.IsNullOrEmpty(whsCodes))
            {
                sb.AppendLine(string.Format(Queries.WarehousesCondition, whsCodes));
            }
            if (OrderRecommendationDataTransferer.CheckDuplicateForItemVendor(""))
            {
                return string.Format(Queries.GetVendors, vendorFrom, vendorTo, sb.ToString());
            }
            else
            {
                return string.Format(Queries.GetVendorsSapVersion, vendorFrom, vendorTo, sb.ToString());
            }
        }

        /// <summary>
        /// Builds the item query from the item range. It adds optional filters for item group,
        /// revision status, the two revision-default flags and the ticked warehouses.
        /// </summary>
        private string GetItemsQuery(Dictionary<string, string> conditions)
        {
            string itemFrom = conditions["ItemFrom"];
            string itemTo = conditions["ItemTo"];
            var sb = new StringBuilder();
            string itemGroup = conditions["ItemGroup"];
            if (!string.IsNullOrEmpty(itemGroup) && itemGroup != "-1")
            {
                sb.AppendLine(string.Format(Queries.ItemGroupCondition, itemGroup));
            }
            string revStatus = conditions["RevStatus"];
            // "ALL" for revision status, and "A" for either default flag, mean no filter, in the
            // same way "-1" does for groups.
            if (!string.IsNullOrEmpty(revStatus) && revStatus != "ALL")
            {
                sb.AppendLine(string.Format(Queries.RevisionStatusCondition, revStatus));
            }
            string isRevisionDefault = conditions["RevDefault"];
            if (!string.IsNullOrEmpty(isRevisionDefault) && isRevisionDefault != "A")
            {
                sb.AppendLine(string.Format(Queries.IsRevisionDefaultCondition, isRevisionDefault));
            }
            string isRevisionDefaultForMrp = conditions["RevDefMrp"];
            if (!string.IsNullOrEmpty(isRevisionDefaultForMrp) && isRevisionDefaultForMrp != "A")
            {
                sb.AppendLine(string.Format(Queries.IsRevisionDefaultForMrpCondition, isRevisionDefaultForMrp));
            }
            string whsCodes = conditions["WhsData"];
            if (!string.IsNullOrEmpty(whsCodes))
            {
                sb.AppendLine(string.Format(Queries.WarehousesCondition, whsCodes));
            }
            return string.Format(Queries.GetItems, itemFrom, itemTo, sb.ToString());
        }

        /// <summary>
        /// Maps each choose-from-list UID to its target user data source and the column to read
        /// from the selection. For example, "CFL_VendorTo" writes CardCode into "VenTo".
        /// </summary>
        private void SetUserDataSource(Form form, string cflId, ref SAPbouiCOM.DataTable data)
        {
            var dataSources = form.DataSources;
            var dataSourceUD = dataSources.UserDataSources;
            SAPbouiCOM.UserDataSource udsToBeSet = null;
            string columnName = "";
            switch (cflId)
            {
                case "CFL_ItemFrom":
                    udsToBeSet = dataSourceUD.Item("ItemFrom");
                    columnName = "ItemCode";
                    break;

                case "CFL_ItemTo":
                    udsToBeSet = dataSourceUD.Item("ItemTo");
                    columnName = "ItemCode";
                    break;

                case "CFL_VendorFrom":
                    udsToBeSet = dataSourceUD.Item("VenFrom");
                    columnName = "CardCode";
                    break;

                case "CFL_VendorTo":
                    udsToBeSet = dataSourceUD.Item("VenTo");
                    columnName = "CardCode";
                    break;

                case "CFL_WarehouseFrom":
                    udsToBeSet = dataSourceUD.Item("WhsFrom");
                    columnName = "WhsCode";
                    break;

                case "CFL_WarehouseTo":
                    udsToBeSet = dataSourceUD.Item("WhsTo");
                    columnName = "WhsCode";
                    break;
            }
            try
            {
                // Only the first selected row is used. Trailing spaces are trimmed before the
                // value is stored.
                udsToBeSet.ValueEx = data.GetValue(columnName, 0).ToString().TrimEnd();
            }
            finally
            {
                Memory.ReleaseComObject(udsToBeSet);
                Memory.ReleaseComObject(dataSourceUD);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Collects every criterion into a dictionary keyed by user data source name, plus
        /// "WhsData" holding the warehouse list. The values are later placed into SQL templates.
        /// </summary>
        private Dictionary<string, string> GetConditions(Form form)
        {
            var conditions = new Dictionary<string, string>(1);
            conditions.Add("SelectBy", "");
            conditions.Add("ItemFrom", "");
            conditions.Add("ItemTo", "");
            conditions.Add("ItemGroup", "");
            conditions.Add("RevStatus", "");
            conditions.Add("RevDefault", "");
            conditions.Add("RevDefMrp", "");
            conditions.Add("VenFrom", "");
            conditions.Add("VenTo", "");
            conditions.Add("VenGroup", "");
            conditions.Add("WhsFrom", "");
            conditions.Add("WhsTo", "");
            SAPbouiCOM.UserDataSource udsCurrentUDS;

            var dataSources = form.DataSources;
            var dataSourceUD = dataSources.UserDataSources;
            var datatables = dataSources.DataTables;
            var dataTable = datatables.Item("WhsData");
            var items = form.Items;
            var item = items.Item("WhsMtx");
            var matrix = item.Specific as Matrix;
            try
            {
                // The keys are copied to a list first, so the loop can overwrite values in the
                // dictionary while it iterates over them.
                var keys = conditions.Keys.ToList();
                foreach (var key in keys)
                {
                    udsCurrentUDS = dataSourceUD.Item(key);
                    try
                    {
                        // A null value becomes an empty string, and each single quote is doubled,
                        // so a code such as O'Neil becomes O''Neil inside a SQL string literal.
                        conditions[key] = (udsCurrentUDS.ValueEx ?? "").Replace("'", "''");
                    }
                    finally
                    {
                        Memory.ReleaseComObject(udsCurrentUDS);
                    }
                }

                // "WhsData" is added after the loop because no user data source has that name. Its
                // value comes from the matrix instead.
                conditions.Add("WhsData", "");
                // Flushing moves checkbox edits still held in the matrix into the "WhsData" table,
                // so the condition reflects what is on screen.
                matrix.FlushToDataSource();
                conditions["WhsData"] = GetWarehouseSqlCondition(dataTable);
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(datatables);
                Memory.ReleaseComObject(dataSourceUD);
                Memory.ReleaseComObject(dataSources);
            }
            return conditions;
        }

        /// <summary>
        /// Turns the ticked warehouse rows into a comma-separated list of N-prefixed quoted
        /// literals. It returns an empty string when no ticked row has a code.
        /// </summary>
        private string GetWarehouseSqlCondition(SAPbouiCOM.DataTable data)
        {
            var sb = new StringBuilder();
            var rows = data.Rows;
            bool isWherePresent = false;
            string prefix = "N";
            try
            {
                int rowCount = rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    bool isChecked = data.GetValue("Checked", i).ToString() == "Y";
                    if (isChecked)
                    {
                        string whsCode = data.GetValue("WhsCode", i).ToString();
                        if (!string.IsNullOrEmpty(whsCode))
                        {
                            // Format places prefix before the quote and the escaped code inside
                            // it, leaving a trailing separator. Ticked codes 01 and 02 produce
                            // "N'01', N'02', ".
                            sb.Append(string.Format("{1}'{0}', ", whsCode.Replace("'", "''"), prefix));
                            isWherePresent = true;
                        }
                    }
                }
                if (isWherePresent)
                {
                    sb.Append("END");
                    // Appending "END" and then removing ", END" strips the last separator. The
                    // example above becomes "N'01', N'02'".
                    return sb.ToString().Replace(", END", "");
                }
                return "";
            }
            finally
            {
                Memory.ReleaseComObject(rows);
            }
        }
    }
}
