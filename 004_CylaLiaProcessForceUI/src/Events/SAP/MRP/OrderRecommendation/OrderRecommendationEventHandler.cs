/*
 * Replaces the standard order recommendation screen (form type 65217) with the add-on's own order
 * recommendation form while the standard screen is loading. OnFormLoadBefore opens the custom form
 * and copies the standard screen's data into it through OrderRecommendationDataTransferer. It then
 * binds the matrix columns, fills the combo boxes and sets choose-from-lists, sorting, cell
 * editability, series, header values and consolidation defaults. The finally block closes the
 * standard screen, unless the load was cancelled before it was read. It clears the static wizard
 * state held on OrderRecommendationForm, so that state only lasts for one load. The static helpers
 * work on the custom form by item and column IDs, and they release the COM objects they fetch.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.OrderRecommendation
{
    /// <summary>
    /// Handles item events for form type 65217; HandleEvent repeats the same type check, so no
    /// other form reaches OnFormLoadBefore.
    /// </summary>
    [EnableEvent("65217")]
    class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public OrderRecommendationEventHandler() : base()
        {
        }

        /// <summary>
        /// Builds the custom form, fills it and then closes the standard form it was built from. If
        /// an exception occurs, only the custom form is closed.
        /// </summary>
        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Set to true when loading fails. The finally block then closes the custom form
            // instead of unfreezing it.
            var activateSapForm = false;
            SAPbouiCOM.Form sapOrderRecommendationForm = null;
            SAPbouiCOM.Form pfOrderRecommendationForm = null;
            SAPbouiCOM.Columns pfOrderRecommendationCols = null;
            // A launch from the MRP wizard needs at least one order recommendation document
            // number. With none, the load is cancelled before either form is touched. Because of
            // this early return, the finally block does not run, and the static wizard state is
            // not reset here.
            if (UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.IsExecutedFromMrpWizard && UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.OrderRecommendationDocNo.Count == 0)
            {
                StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_InvalidDocEntryError");
                // Reports a false bubble event, so the load of the standard form does not go on.
                SetBubbleEvent(false);
                return;
            }
            try
            {
                sapOrderRecommendationForm = itemEvent.CurrentForm;
                // Freezing both forms stops redraws while many items change. The custom form is
                // unfrozen in the finally block only after a successful load.
                sapOrderRecommendationForm.Freeze(true);
                pfOrderRecommendationForm = FormDispatcher.Dispatch("OrderRecommendationFormInitValue").LoadForm(null);
                pfOrderRecommendationForm.Freeze(true);
                
                // Item "3" is the matrix that the later steps in this method and in
                // EnableDisableCells and InitializeColumnComboBoxes work on.
                var pfMtx = pfOrderRecommendationForm.Items.Item("3").Specific as SAPbouiCOM.Matrix;
                pfMtx.CommonSetting.EnableArrowKey = true;

                var dataTransferer = new OrderRecommendationDataTransferer(sapOrderRecommendationForm, pfOrderRecommendationForm);
                // When the transfer reports failure the method returns early, and the finally
                // block closes the add-on screen as well as the standard screen.
                if (!dataTransferer.TransferData())
                {
                    activateSapForm = true;
                    return;
                }

                // Reads the ObjAbs value from the first row of the ORCM data source on the
                // standard form. GetDocumentNo turns it into the document number list that is
                // stored on the static property and then loaded.
                var selectedSapDocumentData = sapOrderRecommendationForm.DataSources.DBDataSources.Item("ORCM").GetValue("ObjAbs", 0);
                UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.OrderRecommendationDocNo = dataTransferer.GetDocumentNo(selectedSapDocumentData);
                
                dataTransferer.LoadDocumentNo(UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.OrderRecommendationDocNo);

                // Each entry maps a field of the "OrdRecDT" data table (key) to a matrix column ID
                // (value). The column and the collection are released on every pass, even when the
                // bind throws.
                foreach (var pair in UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.UserDataFieldColumnIds)
                {
                    var pfCols = pfMtx.Columns;
                    var pfCol = pfCols.Item(pair.Value);
                    try
                    {
                        pfCol.DataBind.Bind("OrdRecDT", pair.Key);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(pfCol, pfCols);
                    }
                }
                // Any exception from the column configuration is discarded, so a layout problem
                // does not stop the form from loading.
                try
                {
                    var uniqueId = pfOrderRecommendationForm.TypeEx;
                    new ColumnConfigurationManager(uniqueId, UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.UserDataFieldColumnIds.Values.ToList(), true).UpdateColumns(uniqueId, pfOrderRecommendationForm, "3");
                }
                catch (Exception)
                {
                }
                // The combo values are added before LoadFromDataSource, so the loaded cells can
                // show descriptions for their codes.
                InitializeColumnComboBoxes(pfOrderRecommendationForm);
                pfMtx.LoadFromDataSource();

                // Choose-from-lists are assigned per column ID after the data is loaded. Note that
                // column "12" is linked to CardCode and column "7" to ItemCode.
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

                EnableDisableCells(pfOrderRecommendationForm);

                SetSeriesComboBoxes(pfOrderRecommendationForm);

                // Must run inside the try block, because the standard form it reads from is closed
                // in the finally block.
                SetInformation(sapOrderRecommendationForm, pfOrderRecommendationForm);
                SetConsolidationUserDataSources(pfOrderRecommendationForm);
                pfOrderRecommendationForm.EnableFormatSearch();
                // Kept only so that the finally block can release the columns collection.
                pfOrderRecommendationCols = pfMtx.Columns;
                
            }
            catch (Exception ex)
            {
                // Marks the custom form for closing. The message combines a translated template
                // with the exception text, is shown as an error on the status bar and is also
                // registered with the exception handler.
                activateSapForm = true;
                string translatedMessage = string.Format(
                    Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_InitializationException"), ex.Message);
                ConnectionHolder.Application.SetStatusBarMessage(translatedMessage,
                    SAPbouiCOM.BoMessageTime.bmt_Medium, true);

                ExceptionHandler.RegisterError(translatedMessage, true, ex);
            }
            finally
            {
                // The standard form is closed on success as well as on failure, so the custom form
                // is the only one left open.
                if (sapOrderRecommendationForm != null)
                    sapOrderRecommendationForm.Close();
                if (activateSapForm)
                    pfOrderRecommendationForm?.Close();
                else
                    pfOrderRecommendationForm?.Freeze(false);

                Memory.ReleaseComObject(pfOrderRecommendationCols);

                // Resets the static state so that a later load, which is not started from the
                // wizard, does not reuse these document numbers.
                UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.OrderRecommendationDocNo.Clear();
                UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.IsExecutedFromMrpWizard = false;
            }
        }
        /// <summary>
        /// Makes every column title sortable except the column with unique ID "2".
        /// </summary>
        [Log(SkipArgumentsRecording = false)]
        public static void SetSorting(SAPbouiCOM.Matrix pfMtx)
        {
            foreach (SAPbouiCOM.Column col in pfMtx.Columns)
            {
                if (col.UniqueID != "2")
                    col.TitleObject.Sortable = true;
            }
        }

        /// <summary>
        /// Fills the valid values of column "14" with item groups and column "13" with
        /// manufacturers. When a source returns nothing, that column is left unchanged.
        /// </summary>
        [Log(SkipArgumentsRecording = false)]
        public static void InitializeColumnComboBoxes(SAPbouiCOM.Form form)
        {
            var itemGroup = API.Tools.ItemUtils.GetItemGroups("");
            if (itemGroup.Count > 0)
            {
                SAPbouiCOM.ValidValues pfWorkOrderColOrderType =
                    (form.Items.Item("3").Specific as SAPbouiCOM.Matrix).Columns.Item("14").ValidValues;
                foreach (API.Tools.CodeDescriptionContainer item in itemGroup)
                {
                    pfWorkOrderColOrderType.Add(item.Code, item.Description);
                }
            }
            var manufacturers = GetManufacturers();
            if (manufacturers.Count > 0)
            {
                SAPbouiCOM.ValidValues pfWorkOrderColOrderType =
                    (form.Items.Item("3").Specific as SAPbouiCOM.Matrix).Columns.Item("13").ValidValues;
                foreach (var pair in manufacturers)
                {
                    pfWorkOrderColOrderType.Add(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Reads every row of OMRC as FirmCode to FirmName. A duplicate FirmCode would make
        /// Dictionary.Add throw. With no rows, an empty dictionary is returned.
        /// </summary>
        private static Dictionary<string, string> GetManufacturers()
        {
            QueryManager manufacturersQuery = new QueryManager();
            manufacturersQuery.SimpleTableName = "OMRC";
            manufacturersQuery.SetSimpleResultFields("FirmCode", "FirmName");

            Dictionary<string, string> values = new Dictionary<string, string>(1);
            using (var recordset = manufacturersQuery.ExecuteSimpleParameters(""))
            {
                int recordCount = recordset.RecordCount;
                if (recordCount == 0)
                    return values;

                // Loops RecordCount times and moves forward after each read. Row i is therefore
                // the i-th record.
                for (int i = 0; i < recordCount; i++)
                {
                    values.Add(recordset.Fields.Item("FirmCode").Value.ToString(),
                        recordset.Fields.Item("FirmName").Value);
                    recordset.MoveNext();
                }
                return values;
            }
        }

        /// <summary>
        /// Restricts this handler to form type 65217, the same type named in EnableEvent.
        /// </summary>
        [Log(SkipArgumentsRecording = false)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "65217";
        }

        /// <summary>
        /// Sets the three consolidation user data sources to "Y" or "N" from the configuration
        /// defaults. The COM objects are released even if the query throws.
        /// </summary>
        [Log(SkipArgumentsRecording = false)]
        public static void SetConsolidationUserDataSources(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource dataSources = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
            SAPbouiCOM.UserDataSource consolidatePurchaseDocuments = userDataSources.Item("ConsPurDoc");
            SAPbouiCOM.UserDataSource consolidateInventoryRequests = userDataSources.Item("ConsInvReq");
            SAPbouiCOM.UserDataSource consolidateManufacturingOrders = userDataSources.Item("ConsManOrd");

            try
            {
                var sqlResult = GetConsolidateDefaultValues();
                consolidatePurchaseDocuments.ValueEx =
                    sqlResult["PUR"]
                        ? "Y"
                        : "N";
                consolidateInventoryRequests.ValueEx =
                    sqlResult["INV"]
                        ? "Y"
                        : "N";
                consolidateManufacturingOrders.ValueEx =
                    sqlResult["MOR"]
                        ? "Y"
                        : "N";
            }
            finally
            {
                Memory.ReleaseComObject(consolidateManufacturingOrders, consolidateInventoryRequests, consolidatePurchaseDocuments, userDataSources, dataSources);
            }
        }
        
        /// <summary>
        /// Starts with PUR, INV and MOR all false, and this is the result when the configuration
        /// table has no rows. Otherwise only the first row counts: a flag becomes true only when
        /// its field is exactly "Y", so "y" or an empty value gives false.
        /// </summary>
        private static Dictionary<string, bool> GetConsolidateDefaultValues()
        {
            Dictionary<string, bool> values = new Dictionary<string, bool>(1);
            values.Add("PUR", false);
            values.Add("INV", false);
            values.Add("MOR", false);

            QueryManager configurationQuery = new QueryManager();
            configurationQuery.SimpleTableName = "@DORBEFEN_CONFIG";
            configurationQuery.SetSimpleResultFields("U_DfltPurchaseCons", "U_DfltInventoryCons", "U_DfltProdCons");
            using (var recordset = configurationQuery.ExecuteSimpleParameters(""))
            {
                if (recordset.RecordCount == 0)
                    return values;
                
                values["PUR"] = recordset.Fields.Item("U_DfltPurchaseCons").Value == "Y";
                values["INV"] = recordset.Fields.Item("U_DfltInventoryCons").Value == "Y";
                values["MOR"] = recordset.Fields.Item("U_DfltProdCons").Value == "Y";
                return values;
            }
        }

        /// <summary>
        /// Copies two values from the standard form's edit texts (items 1250000219 and 1250000222)
        /// into the custom form's "PlanHor" and "Calculated" user data sources. The values are
        /// passed unchanged as strings.
        /// </summary>
        private void SetInformation(SAPbouiCOM.Form sapForm, SAPbouiCOM.Form pfForm)
        {
            SAPbouiCOM.DataSource dataSources = pfForm.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
            SAPbouiCOM.UserDataSource PlanHorizonEndDateDS = userDataSources.Item("PlanHor");
            SAPbouiCOM.UserDataSource SetupDaysDS = userDataSources.Item("Calculated");
            SAPbouiCOM.Items items = sapForm.Items;
            SAPbouiCOM.Item sapStartDate = items.Item("1250000219");
            SAPbouiCOM.EditText sapStartEditDate = sapStartDate.Specific as SAPbouiCOM.EditText;
            SAPbouiCOM.Item sapSetupDays = items.Item("1250000222");
            SAPbouiCOM.EditText sapEditSetupDays = sapSetupDays.Specific as SAPbouiCOM.EditText;

            try
            {
                PlanHorizonEndDateDS.ValueEx = sapStartEditDate.Value;
                SetupDaysDS.ValueEx = sapEditSetupDays.Value;
            }
            finally
            {
                Memory.ReleaseComObject(sapEditSetupDays, sapSetupDays, sapStartEditDate, sapStartDate, items, SetupDaysDS, PlanHorizonEndDateDS, userDataSources, dataSources);
            }
        }

        /// <summary>
        /// Maps a series combo ID to its document type and returns that type's user series. An
        /// unknown ID, or a type with no entry in UserSeries, returns a new empty dictionary, so
        /// the caller can always loop over the result.
        /// </summary>
        private static Dictionary<string, string> GetDocumentSeries(
            CylaLia.ProcessForce.Tools.DataTransferers.OrderRecommendationSeriesManager manager, string comboBoxId)
        {
            if (comboBoxId == "PurRqSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.PurchaseRequest))
                    return manager.UserSeries[OrderRecommendationDocuments.PurchaseRequest];
            }
            else if (comboBoxId == "PurQuSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.PurchaseQuotation))
                    return manager.UserSeries[OrderRecommendationDocuments.PurchaseQuotation];
            }
            else if (comboBoxId == "PurOrSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.PurchaseOrder))
                    return manager.UserSeries[OrderRecommendationDocuments.PurchaseOrder];
            }
            else if (comboBoxId == "InvRqSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.InventoryTransferRequest))
                    return manager.UserSeries[OrderRecommendationDocuments.InventoryTransferRequest];
            }
            else if (comboBoxId == "ManOrSrCmb")
            {
                if (manager.UserSeries.ContainsKey(OrderRecommendationDocuments.ManufacturingOrder))
                    return manager.UserSeries[OrderRecommendationDocuments.ManufacturingOrder];
            }

            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Fills the five series combos with the series the user may use and preselects the default
        /// series where it is in the list. InitializeUserPermissions runs before
        /// RetrieveUserSeries.
        /// </summary>
        [Log(SkipArgumentsRecording = false)]
        public static void SetSeriesComboBoxes(SAPbouiCOM.Form form)
        {
            var manager = new CylaLia.ProcessForce.Tools.DataTransferers.OrderRecommendationSeriesManager();

            manager.InitializeUserPermissions();
            manager.RetrieveUserSeries();

            var seriesComboBoxIDs = new List<string>() { "PurRqSrCmb", "PurQuSrCmb", "PurOrSrCmb", "InvRqSrCmb", "ManOrSrCmb" };
            // The second value in each pair is the object type passed to
            // GetDefaultSeriesForDocument for that combo.
            var objectType = new Dictionary<string, string>()
            {
                { "PurRqSrCmb", "1470000113" },
                { "PurQuSrCmb", "540000006" },
                { "PurOrSrCmb", "22" },
                { "InvRqSrCmb", "1250000001" },
                { "ManOrSrCmb", "DORBEFEN_ManufacOrd" }
            };
            var items = form.Items;
            try
            {
                foreach (var id in seriesComboBoxIDs)
                {
                    var item = items.Item(id);
                    var seriesComboBox = item.Specific as SAPbouiCOM.ComboBox;
                    var seriesComboBoxValidValues = seriesComboBox.ValidValues;
                    try
                    {
                        // Shows only descriptions, so the user sees series names rather than their
                        // keys.
                        seriesComboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                        var userSeries = GetDocumentSeries(manager, id);
                        foreach (var userSerie in userSeries)
                        {
                            seriesComboBoxValidValues.Add(userSerie.Key, userSerie.Value);
                        }

                        // Passed by ref to GetDefaultSeriesForDocument. Only the returned
                        // defaultSerie is used for the selection.
                        int defaultSerieNo = 0;
                        var defaultSerie = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), objectType[id], ref defaultSerieNo);

                        if (seriesComboBoxValidValues.Count > 0)
                        {
                            // Index 0 is the fallback when the default series is not among the
                            // user's series. The values were added in the dictionary's key order,
                            // so a key's position is its combo index. For example, with keys "12",
                            // "15" and "20" and a default of 15, index 1 is selected.
                            var index = 0;
                            if (userSeries.Keys.Contains(defaultSerie.ToString()))
                                index = userSeries.Keys.ToList().IndexOf(defaultSerie.ToString());

                            seriesComboBox.Select(index, BoSearchKey.psk_Index);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(seriesComboBoxValidValues, seriesComboBox, item);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }
        
        /// <summary>
        /// Sets which cells can be edited, based on each row's order type. A rowNo of -1 covers
        /// every row of "OrdRecDT"; any other value covers only that zero-based row.
        /// </summary>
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
                // GetColumnIndex turns column IDs into the indexes that SetCellEditable expects.
                int whsColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("1250002012", matrix);
                int itemCodeColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("12", matrix);
                int planningQtyColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("1470002016", matrix);
                int unitMsrColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("4", matrix);
                int consumeFromWHColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("18", matrix);
                
                
                // Example: rowNo 4 gives from = 4 and to = 5, so only data row 4 is processed,
                // which is matrix row 5. Matrix rows are one-based, hence i + 1 below.
                bool whole = rowNo == -1;
                int from = rowNo == -1 ? 0 : rowNo;
                int to = whole ? dataRows.Count : rowNo + 1;

                
                for (int i = from; i < to; i++)
                {
                    var orderType = Custom.MRP.OrderRecommendation.OrderRecommendationEventHandler.GetOrderType(dataTable, i);

                    // Column "1250002012" is editable only for inventory transfer requests. Column
                    // "12" is editable for every type except manufacturing orders.
                    commonSetting.SetCellEditable(i + 1, whsColumnIndex, orderType == OrderType.InventoryTransferRequest);
                    commonSetting.SetCellEditable(i + 1, itemCodeColumnIndex, orderType != OrderType.ManufacturingOrder);

                    // For manufacturing orders and inventory transfer requests, columns
                    // "1470002016", "4" and "18" are always locked.
                    if (orderType == OrderType.ManufacturingOrder || orderType == OrderType.InventoryTransferRequest)
                    {
                        commonSetting.SetCellEditable(i + 1, planningQtyColumnIndex, false);
                        commonSetting.SetCellEditable(i + 1, unitMsrColumnIndex, false);
                        commonSetting.SetCellEditable(i + 1, consumeFromWHColumnIndex, false);
                    }
                    else
                    {
                        // For other order types, the DefUnitGrp value decides. Empty or "-1" locks
                        // "1470002016" and unlocks "4" and "18". Any other value does the
                        // opposite.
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
                // The COM objects are released in reverse order of how they were obtained.
                Memory.ReleaseComObject(commonSetting, matrix, item, items, dataRows, dataTable, dataTables, dataSources);
            }
        }
    }
}
