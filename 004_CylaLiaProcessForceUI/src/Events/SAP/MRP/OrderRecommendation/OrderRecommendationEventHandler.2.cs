/*
 * Replaces the native order recommendation form (type 65217) with a custom form as it loads.
 * OnFormLoadBefore opens the custom form, has OrderRecommendationDataTransferer copy the native
 * form's data into it, adds a bound matrix column for each user data field, and then closes the
 * native form. The static helpers fill the matrix combo columns, the series combo boxes and the
 * consolidation defaults from database queries and the user's series permissions, and they set
 * which cells each row may edit. State is shared with OrderRecommendationForm through its static
 * document number list, its wizard flag and its user-field column ID list; the load reads these
 * and then resets them. Most helpers fetch SAP UI COM objects and pass them to
 * Memory.ReleaseComObject in a finally block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.SAP.MRP.OrderRecommendation;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using CylaLia.ProcessForce.Tools.DataTransferers;
using System.Linq.Expressions;
using CylaLia.ProcessForce.Database.Tools.Comparsion;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tools.Validators;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.OrderRecommendation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("65217")]
    internal class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public OrderRecommendationEventHandler()
        {
        }

        /// <summary>
        /// Runs before the native form loads and builds the custom form from it. The steps run in a
        /// fixed order: transfer the data, add the user-field columns, apply the column
        /// configuration, load the matrix, set up the lookups and the per-row state. The native
        /// form is closed in every case that gets past the first check. The custom form stays open
        /// only when no step failed.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                bool fEventCanceled = false;
                SAPbouiCOM.Form sapForm = null;
                SAPbouiCOM.Form pfForm = null;
                SAPbouiCOM.Cell cell = null;
                SAPbouiCOM.EditText editText = null;
                SAPbouiCOM.Columns columns = null;

                // A wizard run that arrives with no document numbers has nothing to show. Setting
                // the bubble flag to false cancels the native load before either form is touched.
                if (OrderRecommendationForm.IsExecutedFromMrpWizard && OrderRecommendationForm.OrderRecommendationDocNo.Count == 0)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_InvalidDocEntryError");
                    SetBubbleEvent(false);
                    return;
                }

                try
                {
                    sapForm = itemEvent.CurrentForm;

                    // Freezing both forms stops them from redrawing while the columns and data
                    // change. Only the custom form is unfrozen later, because the native form is
                    // closed instead.
                    sapForm.Freeze(true);

                    // The custom form is opened through the dispatcher under the name
                    // "OrderRecommendationFormInitValue". Item "3" on it is the matrix that every
                    // later step works on.
                    pfForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("OrderRecommendationFormInitValue").LoadForm();

                    pfForm.Freeze(true);

                    var pfMtx = pfForm.Items.Item("3").Specific as SAPbouiCOM.Matrix;
                    pfMtx.CommonSetting.EnableArrowKey = true;

                    // The transferer holds both forms. It supplies the user data field list, the
                    // data copy and the document number lookup used below.
                    var transferer = new OrderRecommendationDataTransferer(sapForm, pfForm);

                    // The field list is read before the transfer and is enumerated twice later.
                    // The second pass only works if both passes see the fields in the same order,
                    // because it rebuilds the same column IDs.
                    var userDataFields = transferer.GetUserDataFields();

                    // When the transfer fails, the shared state is reset and the method returns
                    // straight to the finally block, which closes both forms.
                    if (!transferer.TransferData())
                    {
                        fEventCanceled = true;
                        OrderRecommendationForm.OrderRecommendationDocNo.Clear();
                        OrderRecommendationForm.IsExecutedFromMrpWizard = false;
                        return;
                    }

                    // Both branches read ObjAbs from the first row of the native ORCM data source,
                    // turn it into document numbers through the transferer, and store the result
                    // in the shared list before loading it.
                    if (OrderRecommendationForm.IsExecutedFromMrpWizard)
                    {
                        var documentNo = sapForm.DataSources.DBDataSources.Item("ORCM").GetValue("ObjAbs", 0);
                        OrderRecommendationForm.OrderRecommendationDocNo = transferer.GetDocumentNo(documentNo);
                        transferer.LoadDocumentNo(OrderRecommendationForm.OrderRecommendationDocNo);
                    }
                    else
                    {
                        var documentNo = sapForm.DataSources.DBDataSources.Item("ORCM").GetValue("ObjAbs", 0);
                        OrderRecommendationForm.OrderRecommendationDocNo = transferer.GetDocumentNo(documentNo);
                        transferer.LoadDocumentNo(OrderRecommendationForm.OrderRecommendationDocNo);
                    }

                    // The counter makes truncated column IDs unique. It is reset before the second
                    // pass so that both passes produce identical IDs.
                    var columnPrefix = 0;
                    var userDataFieldColumnIds = new List<string>();

                    foreach (UserDataField userField in userDataFields)
                    {
                        const int MAX_COLUMN_ID_LENGTH = 10;

                        var dataBindPath = "U_" + userField.Name;

                        var columnId = dataBindPath;

                        // Column IDs are capped at ten characters. Take a field named
                        // LongFieldName: its bind path "U_LongFieldName" has 15 characters, so the
                        // first such field gets "0U_LongFie" and the next over-long field gets a
                        // "1" prefix. Paths of ten characters or fewer keep their own name.
                        if (dataBindPath.Count() > MAX_COLUMN_ID_LENGTH)
                        {
                            columnId = string.Format("{0}{1}", columnPrefix, dataBindPath).Substring(0, MAX_COLUMN_ID_LENGTH);
                            columnPrefix++;
                        }

                        var col = pfMtx.Columns.Add(columnId, SAPbouiCOM.BoFormItemTypes.it_EDIT);
                        col.TitleObject.Sortable = true;
                        col.TitleObject.Caption = userField.Description;
                        col.Width = 50;

                        if (userField.Type.Equals(FieldType.Float))
                        {
                            col.RightJustified = true;
                        }

                        // Each column is bound to the matching U_ field of the OrdRecDT data
                        // table, which is the table LoadFromDataSource reads from below.
                        col.DataBind.Bind("OrdRecDT", dataBindPath);
                        userDataFieldColumnIds.Add(columnId);
                    }

                    // The shared list is cleared and then its reference is replaced with the new
                    // list. Anything still holding the old reference sees it empty.
                    OrderRecommendationForm.UserDataFieldColumnIds.Clear();
                    OrderRecommendationForm.UserDataFieldColumnIds = userDataFieldColumnIds;

                    // Any exception from the column configuration is swallowed, so the form still
                    // opens with the columns exactly as added above.
                    try
                    {
                        String formType = pfForm.TypeEx;
                        var configManager = new ColumnConfigurationManager(formType, OrderRecommendationForm.UserDataFieldColumnIds, true);
                        configManager.UpdateColumns(formType, pfForm, "3");
                    }
                    catch (Exception)
                    {
                        // do nothing
                    }

                    InitializeColumnComboBoxes(pfForm);

                    // Loading runs after every column is bound, so the user-field columns are
                    // filled in the same pass as the fixed columns.
                    pfMtx.LoadFromDataSource();

                    // Each pair attaches a choose-from-list and its alias to a matrix column. The
                    // UIDs must match choose-from-list objects that exist on the custom form.
                    pfMtx.Columns.Item("7").ChooseFromListUID = "CFL_ItemCodes";
                    pfMtx.Columns.Item("7").ChooseFromListAlias = "ItemCode";

                    pfMtx.Columns.Item("12").ChooseFromListUID = "1";
                    pfMtx.Columns.Item("12").ChooseFromListAlias = "CardCode";

                    pfMtx.Columns.Item("9").ChooseFromListUID = "2";
                    pfMtx.Columns.Item("9").ChooseFromListAlias = "WhsCode";

                    pfMtx.Columns.Item("RevCodeCol").ChooseFromListUID = "4";
                    pfMtx.Columns.Item("RevCodeCol").ChooseFromListAlias = "U_Revision";

                    pfMtx.Columns.Item("1980002022").ChooseFromListUID = "CFL_BlanketAgreement";
                    pfMtx.Columns.Item("1980002022").ChooseFromListAlias = "AbsID";

                    pfMtx.Columns.Item("1250002012").ChooseFromListUID = "CFL_FromWarehouse";
                    pfMtx.Columns.Item("1250002012").ChooseFromListAlias = "WhsCode";

                    SetSorting(pfMtx);

                    // The shared document numbers and wizard flag are reset once they have been
                    // used. Without this, a later load would still see the values from this run.
                    OrderRecommendationForm.OrderRecommendationDocNo.Clear();
                    OrderRecommendationForm.IsExecutedFromMrpWizard = false;

                    // Editability is set per row after the matrix has been loaded. With one
                    // argument, C# picks the overload that has no optional parameter, so the
                    // data-table-status version below runs.
                    EnableDisableCells(pfForm);
                    SetSeriesComboBoxes(pfForm);
                    // This step must run inside this try block, because it reads items from the
                    // native form, and the finally block closes that form.
                    SetInformation(sapForm, pfForm);
                    SetConsolidationUserDataSources(pfForm);

                    pfForm.EnableFormatSearch();

                    columns = pfMtx.Columns;

                    columnPrefix = 0;

                    // The second pass rebuilds the same column IDs. For every row, it clicks each
                    // cell of a user-field column whose edit text uses a search picker, and then
                    // opens that picker.
                    foreach (UserDataField userField in userDataFields)
                    {
                        const int MAX_COLUMN_ID_LENGTH = 10;

                        var dataBindPath = "U_" + userField.Name;

                        var columnId = dataBindPath;

                        if (dataBindPath.Count() > MAX_COLUMN_ID_LENGTH)
                        {
                            columnId = string.Format("{0}{1}", columnPrefix, dataBindPath).Substring(0, MAX_COLUMN_ID_LENGTH);
                            columnPrefix++;
                        }

                        for (var index = 1; index <= pfMtx.RowCount; index++)
                        {
                            cell = columns.Item(columnId).Cells.Item(index);
                            editText = columns.Item(columnId).Cells.Item(index).Specific as SAPbouiCOM.EditText;

                            if (editText != null && editText.PickerType == SAPbouiCOM.BoPickerType.pt_Search)
                            {
                                cell.Click();
                                editText.ClickPicker();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Marking the event canceled makes the finally block close the custom form as
                    // well. The translated message has e.Message inserted into its format before
                    // it is shown and registered.
                    fEventCanceled = true;

                    var exceptionMessage = string.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_InitializationException"), e.Message);
                    CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(exceptionMessage,
                        SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exceptionMessage, isTranslated: true, exception: e);
                }
                finally
                {
                    // The native form is closed in every path that reaches this point, so the user
                    // only ever sees the custom form. The custom form is closed on failure and
                    // unfrozen on success.
                    if (sapForm != null)
                    {
                        sapForm.Close();
                    }

                    if (fEventCanceled)
                    {
                        if (pfForm != null)
                        {
                            pfForm.Close();
                        }
                    }
                    else
                    {
                        if (pfForm != null)
                        {
                            pfForm.Freeze(false);
                        }
                    }

                    Memory.ReleaseComObject(editText, cell, columns);
                }
            }

            catch (Exception)
            {
                throw;
            }

         
        }
        /// <summary>
        /// Makes every column sortable except the one with unique ID "2".
        /// </summary>
        public static void SetSorting(SAPbouiCOM.Matrix pfMtx)
        {
            try
            {
                foreach (SAPbouiCOM.Column column in pfMtx.Columns)
                {
                    if (column.UniqueID != "2")
                    {
                        column.TitleObject.Sortable = true;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Fills the valid values of matrix column "14" with item groups and those of column "13"
        /// with manufacturers. An empty source adds nothing. The values are appended, so calling
        /// this twice on the same form would add them again.
        /// </summary>
        public static void InitializeColumnComboBoxes(SAPbouiCOM.Form form)
        {
            try
            {
                var itemGroups = ItemUtils.GetItemGroups("");

                if (itemGroups.Count > 0)
                {
                    var grpColumnValidValues = (form.Items.Item("3").Specific as SAPbouiCOM.Matrix).Columns
                        .Item("14").ValidValues;

                    foreach (var itemGroup in itemGroups)
                    {
                        grpColumnValidValues.Add(itemGroup.Code, itemGroup.Description);
                    }
                }

                var manufacturers = GetManufacturers();

                if (manufacturers.Count > 0)
                {
                    var mfrColumnValidValues = (form.Items.Item("3")
                        .Specific as SAPbouiCOM.Matrix).Columns.Item("13")
                        .ValidValues;

                    foreach (var manufacturer in manufacturers)
                    {
                        mfrColumnValidValues.Add(manufacturer.Key, manufacturer.Value);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads every FirmCode and FirmName row from OMRC into a dictionary keyed by FirmCode. The
        /// recordset is walked RecordCount times with MoveNext. A repeated FirmCode would make
        /// Dictionary.Add throw.
        /// </summary>
        private static Dictionary<string, string> GetManufacturers()
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "OMRC";
            qm.SetSimpleResultFields(new[] { "FirmCode", "FirmName" });

            var result = new Dictionary<string, string>(capacity: 1);

            using (var rs = qm.ExecuteSimpleParameters(String.Empty))
            {
                var resultCount = rs.RecordCount;

                if (resultCount == 0)
                {
                    return result;
                }

                for (var count = 0; count < resultCount; count++)
                {
                    result.Add(rs.Fields.Item("FirmCode").Value.ToString(), rs.Fields.Item("FirmName").Value);

                    rs.MoveNext();
                }

                return result;
            }
        }

        /// <summary>
        /// Only events for form type "65217" are handled, matching the form type named in the
        /// EnableEvent attribute on the class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                bool result = itemEvent.FormTypeEx == "65217";
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the ConsPurDoc, ConsInvReq and ConsManOrd user data sources to "Y" or "N" from the
        /// configured defaults. The COM objects are released even if the query throws.
        /// </summary>
        public static void SetConsolidationUserDataSources(SAPbouiCOM.Form form)
        {
            try
            {
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;

                var purConsolidated = userDataSources.Item("ConsPurDoc");
                var invConsolidated = userDataSources.Item("ConsInvReq");
                var morConsolidated = userDataSources.Item("ConsManOrd");

                try
                {
                    var defaultCons = GetConsolidateDefaultValues();

                    purConsolidated.ValueEx = defaultCons["PUR"] ? "Y" : "N";
                    invConsolidated.ValueEx = defaultCons["INV"] ? "Y" : "N";
                    morConsolidated.ValueEx = defaultCons["MOR"] ? "Y" : "N";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(morConsolidated, invConsolidated, purConsolidated,
                        userDataSources, dataSources);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// All three defaults start as false and stay false when the config table returns no rows.
        /// Otherwise only the first row is read, and a field counts as true only when its value is
        /// exactly "Y".
        /// </summary>
        private static Dictionary<string, Boolean> GetConsolidateDefaultValues()
        {
            var defaults = new Dictionary<string, Boolean>(1);
            defaults.Add("PUR", false);
            defaults.Add("INV", false);
            defaults.Add("MOR", false);

            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_CONFIG";
            qm.SetSimpleResultFields(new[] { "U_DfltPurchaseCons", "U_DfltInventoryCons", "U_DfltProdCons" });

            using (var rs = qm.ExecuteSimpleParameters(String.Empty))
            {
                if (rs.RecordCount == 0)
                {
                    return defaults;
                }

                defaults["PUR"] = rs.Fields.Item("U_DfltPurchaseCons").Value == "Y" ? true : false;
                defaults["INV"] = rs.Fields.Item("U_DfltInventoryCons").Value == "Y" ? true : false;
                defaults["MOR"] = rs.Fields.Item("U_DfltProdCons").Value == "Y" ? true : false;

                return defaults;
            }
        }

        /// <summary>
        /// Copies the planning horizon and calculated values from native form items 1250000219 and
        /// 1250000222 into the custom form's PlanHor and Calculated user data sources. The native
        /// form must still be open when this runs.
        /// </summary>
        private void SetInformation(SAPbouiCOM.Form sapForm, SAPbouiCOM.Form pfForm)
        {
            var dataSources = pfForm.DataSources;
            var userDataSources = dataSources.UserDataSources;

            var planningHorizon = userDataSources.Item("PlanHor");
            var calculated = userDataSources.Item("Calculated");

            var items = sapForm.Items;

            var planHorFormItem = items.Item("1250000219");
            var planningHorizonEditText = planHorFormItem.Specific as SAPbouiCOM.EditText;

            var calculatedFormItem = items.Item("1250000222");
            var calculatedEditText = calculatedFormItem.Specific as SAPbouiCOM.EditText;

            try
            {
                planningHorizon.ValueEx = planningHorizonEditText.Value;
                calculated.ValueEx = calculatedEditText.Value;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(calculatedEditText, calculatedFormItem, planningHorizonEditText, planHorFormItem, items, calculated, planningHorizon, userDataSources, dataSources);
            }
        }

        /// <summary>
        /// Maps a series combo box ID to its document type and returns the user's series for that
        /// type. An unknown ID, or a type the user has no series for, gives an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> GetDocumentSeries(OrderRecommendationSeriesManager manager, string comboBoxId)
        {
            if (comboBoxId == "PurRqSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.PurchaseRequest))
                {
                    return manager.UserSeries[OrderRecommendationDocuments.PurchaseRequest];
                }
            }
            else if (comboBoxId == "PurQuSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.PurchaseQuotation))
                {
                    return manager.UserSeries[OrderRecommendationDocuments.PurchaseQuotation];
                }
            }
            else if (comboBoxId == "PurOrSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.PurchaseOrder))
                {
                    return manager.UserSeries[OrderRecommendationDocuments.PurchaseOrder];
                }
            }
            else if (comboBoxId == "InvRqSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.InventoryTransferRequest))
                {
                    return manager.UserSeries[OrderRecommendationDocuments.InventoryTransferRequest];
                }
            }
            else if (comboBoxId == "ManOrSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.ManufacturingOrder))
                {
                    return manager.UserSeries[OrderRecommendationDocuments.ManufacturingOrder];
                }
            }

            return new Dictionary<string, string>(capacity: 1);
        }

        /// <summary>
        /// Fills each of the five series combo boxes with the user's series and preselects the
        /// company's default series for that document subtype.
        /// </summary>
        public static void SetSeriesComboBoxes(SAPbouiCOM.Form form)
        {
            try
            {
                var manager = new OrderRecommendationSeriesManager();
                // Permissions are initialized before the series are retrieved. The series lookup
                // in GetDocumentSeries reads UserSeries as the second call fills it.
                manager.InitializeUserPermissions();

                manager.RetrieveUserSeries();

                var seriesComboIds = new List<string>
                {
                    "PurRqSrCmb",
                    "PurQuSrCmb",
                    "PurOrSrCmb",
                    "InvRqSrCmb",
                    "ManOrSrCmb"
                };

                // Each combo ID must have an entry here, because docSubTypes[comboBoxId] throws
                // for a missing key.
                var docSubTypes = new Dictionary<string, string>
                {
                    {"PurRqSrCmb", "1470000113" },
                    {"PurQuSrCmb", "540000006"},
                    {"PurOrSrCmb", "22" },
                    {"InvRqSrCmb", "1250000001"},
                    {"ManOrSrCmb", "DORBEFEN_ManufacOrd"}
                };

                var items = form.Items;

                try
                {
                    foreach (string comboBoxId in seriesComboIds)
                    {
                        var formItem = items.Item(comboBoxId);
                        var comboBox = formItem.Specific as SAPbouiCOM.ComboBox;
                        var validValues = comboBox.ValidValues;

                        try
                        {
                            // Showing descriptions only keeps the series codes, which are the keys
                            // added below, hidden from the user.
                            comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                            var documentSeries = GetDocumentSeries(manager, comboBoxId);

                            foreach (var series in documentSeries)
                            {
                                validValues.Add(series.Key, series.Value);
                            }

                            var defaultSeries = 0;

                            var defaultSerieValue = DocumentsHelper.GetDefaultSeriesForDocument(
                                CylaLia.Core.Connection.ConnectionHolder.GetCompany(), docSubTypes[comboBoxId],
                                ref defaultSeries);

                            // The values were added by enumerating documentSeries, so the default
                            // key's position in that same key order is used as the combo index.
                            // For keys "10", "12", "15" and a default of 12, index 1 is selected.
                            // A default that is not in the list falls back to index 0.
                            if (validValues.Count > 0)
                            {
                                var validValue = 0;

                                if (documentSeries.Keys.Contains(defaultSerieValue.ToString()))
                                {
                                    validValue = documentSeries.Keys.ToList().IndexOf(defaultSerieValue.ToString());
                                }

                                comboBox.Select(validValue, SAPbouiCOM.BoSearchKey.psk_Index);
                            }
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues, comboBox, formItem);
                        }
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets per-row cell editability from the status in data table column "8". Status "T" makes
        /// column 1250002012 editable, and every status except "W" makes column "12" editable.
        /// Matrix rows are 1-based and data table rows are 0-based, hence index + 1. Any exception
        /// inside the loop is swallowed after the COM objects are released.
        /// </summary>
        public static void EnableDisableCells(SAPbouiCOM.Form form)
        {
            try
            {
                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                var dataTable = dataTables.Item("OrdRecDT");
                var dataRows = dataTable.Rows;

                var items = form.Items;
                var formItem = items.Item("3");
                var matrix = formItem.Specific as SAPbouiCOM.Matrix;
                var commonSettings = matrix.CommonSetting;

                try
                {
                    int columnRowStatusIndex = OrderRecommendationDataTransferer.GetColumnIndex("1250002012", matrix);
                    int columnManOrdStatus = OrderRecommendationDataTransferer.GetColumnIndex("12", matrix);
                    int columnBuyItem = OrderRecommendationDataTransferer.GetColumnIndex("1470002016", matrix);
                    int columnManufacturer = OrderRecommendationDataTransferer.GetColumnIndex("4", matrix);
                    int columnVendor = OrderRecommendationDataTransferer.GetColumnIndex("18", matrix);

                    var rowsCount = dataRows.Count;

                    for (int index = 0; index < rowsCount; index++)
                    {
                        string rowStatus = dataTable.GetValue("8", index).ToString();

                        commonSettings.SetCellEditable(index + 1, columnRowStatusIndex, (rowStatus == "T"));
                        commonSettings.SetCellEditable(index + 1, columnManOrdStatus, (rowStatus != "W"));

                        // For rows with status "W" or "T", columns 1470002016, "4" and "18" are
                        // locked. For other rows, a DefUnitGrp that is empty or "-1" unlocks "4"
                        // and "18" and locks 1470002016, and any other DefUnitGrp does the
                        // reverse.
                        if (rowStatus == "W"
                            || rowStatus == "T")
                        {
                            commonSettings.SetCellEditable(index + 1, columnBuyItem, false);
                            commonSettings.SetCellEditable(index + 1, columnManufacturer, false);
                            commonSettings.SetCellEditable(index + 1, columnVendor, false);
                        }
                        else
                        {
                            string defUnitGrp = dataTable.GetValue("DefUnitGrp", index).ToString();

                            if (String.IsNullOrEmpty(defUnitGrp) || defUnitGrp == "-1")
                            {
                                commonSettings.SetCellEditable(index + 1, columnBuyItem, false);
                                commonSettings.SetCellEditable(index + 1, columnManufacturer, true);
                                commonSettings.SetCellEditable(index + 1, columnVendor, true);
                            }
                            else
                            {
                                commonSettings.SetCellEditable(index + 1, columnBuyItem, true);
                                commonSettings.SetCellEditable(index + 1, columnManufacturer, false);
                                commonSettings.SetCellEditable(index + 1, columnVendor, false);
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(commonSettings, matrix, formItem, items, dataRows, dataTable, dataTables, dataSources);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log(SkipArgumentsRecording = false)]
        public static void EnableDisableCells(SAPbouiCOM.Form form, int rowNo = -1)
        {
            SAPbouiCOM.DataSource dataSources =
              form.DataSources;
            SAPbouiCOM.DataTables dataTables =
            dataSources.DataTables;
            SAPbouiCOM.DataTable dataTable =
              dataTables.Item("OrdRecDT");
            SAPbouiCOM.DataRows dataRows =
              dataTable.Rows;
            SAPbouiCOM.Items items =
              form.Items;
            SAPbouiCOM.Item item =
              items.Item("3");
            SAPbouiCOM.Matrix matrix =
              item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting commonSetting =
              matrix.CommonSetting;
            try
            {
                int whsColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("1250002012", matrix);
                int itemCodeColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("12", matrix);
                int planningQtyColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("1470002016", matrix);
                int unitMsrColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("4", matrix);
                int consumeFromWHColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("18", matrix);


                bool whole = rowNo == -1;
                int from = rowNo == -1 ? 0 : rowNo;
                int to = whole ? dataRows.Count : rowNo + 1;


                for (int i = from; i < to; i++)
                {
                    var orderType = Custom.MRP.OrderRecommendation.OrderRecommendationEventHandler.GetOrderType(dataTable, i);

                    // Column 1250002012 is editable only for inventory transfer requests, and
                    // column "12" is editable for every type except manufacturing orders.
                    commonSetting.SetCellEditable(i + 1, whsColumnIndex, orderType == OrderType.InventoryTransferRequest);
                    commonSetting.SetCellEditable(i + 1, itemCodeColumnIndex, orderType != OrderType.ManufacturingOrder);

                    // Manufacturing orders and inventory transfer requests lock the remaining
                    // three columns. Other order types follow the same DefUnitGrp rule as the
                    // overload above.
                    if (orderType == OrderType.ManufacturingOrder || orderType == OrderType.InventoryTransferRequest)
                    {
                        commonSetting.SetCellEditable(i + 1, planningQtyColumnIndex, false);
                        commonSetting.SetCellEditable(i + 1, unitMsrColumnIndex, false);
                        commonSetting.SetCellEditable(i + 1, consumeFromWHColumnIndex, false);
                    }
                    else
                    {
                        var defineUnitGroups = dataTable.GetValue("DefUnitGrp", i).ToString();
                        if (string.IsNullOrEmpty(defineUnitGroups) || defineUnitGroups == "-1")
                        {
                            commonSetting.SetCellEditable(i + 1, planningQtyColumnIndex, false);
                            commonSetting.SetCellEditable(i + 1, unitMsrColumnIndex, true);
                            commonSetting.SetCellEditable(i + 1, consumeFromWHColumnIndex, true);
                        }
                        else
                        {
                            commonSetting.SetCellEditable(i + 1, planningQtyColumnIndex, true);
                            commonSetting.SetCellEditable(i + 1, unitMsrColumnIndex, false);
                            commonSetting.SetCellEditable(i + 1, consumeFromWHColumnIndex, false);
                        }
                    }
                }
            }
            catch
            {
                //Ignore
            }
            finally
            {
                Memory.ReleaseComObject(commonSetting, matrix, item, items, dataRows, dataTable, dataTables, dataSources);
            }
        }
    }
}
