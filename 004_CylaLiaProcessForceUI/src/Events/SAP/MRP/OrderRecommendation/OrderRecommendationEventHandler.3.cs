/*
 * Replaces the standard order recommendation form with a custom form while the standard one is
 * loading. OrderRecommendationDataTransferer copies data from the standard form into the custom
 * form's "OrdRecDT" data table. Columns for user-defined fields are added and bound, the stored
 * column layout is applied, and combo boxes, choose-from-lists, sorting, cell editability,
 * document series, header values and consolidation defaults are set. Static members of
 * OrderRecommendationForm carry state between calls: the wizard flag and the document number list
 * are checked first and reset once loading succeeds. In the finally block the standard form is
 * closed, and the custom form is closed on error or unfrozen otherwise.
 */
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Database.Tools.Comparsion;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.OrderRecommendation
{
    /// <summary>
    /// The attribute subscribes the handler to form type "65217", and HandleEvent accepts only
    /// events whose FormTypeEx is that same value, so both must be changed together.
    /// </summary>
    [EnableEvent("65217")]
    internal class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        #region Common methods

        public OrderRecommendationEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before the standard form loads. Every other method in the class is called from
        /// here, in an order that matters: data is transferred before columns are bound, the matrix
        /// is loaded before cells are made editable, and header values are copied before the
        /// standard form closes.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // These are declared outside the try block so that the finally block can close the
            // forms and release whatever COM objects are still held.
            bool error = false;
            Form sapForm = null;
            Form pfForm = null;
            Cell cell = null;
            EditText editText = null;
            Columns columns = null;
            // A wizard-triggered load needs at least one document number. Without one, the method
            // returns with SetBubbleEvent(false) before any form is touched, so this path neither
            // opens nor closes anything.
            if (OrderRecommendationForm.IsExecutedFromMrpWizard &&
                OrderRecommendationForm.OrderRecommendationDocNo.Count == 0)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_InvalidDocEntryError");
                SetBubbleEvent(false);
                return;
            }

            try
            {
                sapForm = itemEvent.CurrentForm;
                // Freezing stops redraws during the many item changes below. Only pfForm is
                // unfrozen later; sapForm is closed instead.
                sapForm.Freeze(true);

                pfForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("OrderRecommendationFormInitValue").LoadForm();
                pfForm.Freeze(true);

                // Matrix "3" is the custom form's main grid, and every column below is looked up
                // in it by its unique ID.
                Matrix pfMtx = pfForm.Items.Item("3").Specific as Matrix;
                pfMtx.CommonSetting.EnableArrowKey = true;

                OrderRecommendationDataTransferer originalDataTransferer =
                    new OrderRecommendationDataTransferer(sapForm, pfForm);
                // The user field list is read once. It drives column creation, the aliases stored
                // for column configuration and the picker loop further down.
                List<UserDataField> userFieldsList = originalDataTransferer.GetUserDataFields();

                // If the transfer fails, the return runs the finally block with error still false.
                // The standard form is closed and the custom form is unfrozen and left open,
                // without user columns or any of the setup below.
                if (!originalDataTransferer.TransferData())
                {
                    return;
                }

                if (OrderRecommendationForm.IsExecutedFromMrpWizard)
                {
                    // ObjAbs is read from row 0 of the standard form's ORCM source. The document
                    // numbers found for it replace the shared list, and the transferer then loads
                    // them.
                    string docEntry = sapForm.DataSources.DBDataSources.Item("ORCM").GetValue("ObjAbs", 0);
                    OrderRecommendationForm.OrderRecommendationDocNo = originalDataTransferer.GetDocumentNo(docEntry);
                    originalDataTransferer.LoadDocumentNo(OrderRecommendationForm.OrderRecommendationDocNo);
                }
                else
                {
                    string docEntry = sapForm.DataSources.DBDataSources.Item("ORCM").GetValue("ObjAbs", 0);
                    OrderRecommendationForm.OrderRecommendationDocNo = originalDataTransferer.GetDocumentNo(docEntry);
                    originalDataTransferer.LoadDocumentNo(OrderRecommendationForm.OrderRecommendationDocNo);
                }

                foreach (UserDataField field in userFieldsList)
                {
                    string alias = string.Format("U_{0}", field.Name);
                    SAPbouiCOM.Column column = pfMtx.Columns.Add(alias, SAPbouiCOM.BoFormItemTypes.it_EDIT);

                    column.TitleObject.Sortable = true;
                    column.TitleObject.Caption = field.Description;
                    column.Width = 50;
                    // Only Float fields are right-justified. Every user column gets a fixed width
                    // of 50 and a sortable title.
                    if (field.Type.Equals(FieldType.Float))
                    {
                        column.RightJustified = true;
                    }

                    column.DataBind.Bind("OrdRecDT", alias);
                }

                // Clear empties the previous list instance for any code still holding it. A new
                // list of the aliases then replaces it, and that list is passed to
                // ColumnConfigurationManager.
                OrderRecommendationForm.UserDataFieldColumnIds.Clear();
                OrderRecommendationForm.UserDataFieldColumnIds = userFieldsList.ConvertAll<string>(x => string.Format("U_{0}", x.Name));

                // Any exception from applying the stored column layout is ignored, and loading
                // continues with the columns as created above.
                try
                {
                    string formTypeEx = pfForm.TypeEx;
                    var configurationManager = new ColumnConfigurationManager(formTypeEx, OrderRecommendationForm.UserDataFieldColumnIds, true);
                    configurationManager.UpdateColumns(formTypeEx, pfForm, "3");
                }
                catch (Exception)
                {
                }

                // Item group and manufacturer values are added before LoadFromDataSource, so the
                // combo columns can show descriptions for the loaded codes.
                InitializeColumnComboBoxes(pfForm);

                // LoadFromDataSource pulls the data table rows into the matrix. Each column below
                // is then paired with a choose-from-list UID and the alias whose value is returned
                // from it.
                pfMtx.LoadFromDataSource();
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

                // Sorting is enabled here for all columns except "2", including the columns added
                // earlier, which already had it set.
                SetSorting(pfMtx);
                // Both shared values are reset, so the next load starts as a non-wizard load. A
                // later wizard load must fill the list again, or the check at the top aborts it.
                OrderRecommendationForm.OrderRecommendationDocNo.Clear();
                OrderRecommendationForm.IsExecutedFromMrpWizard = false;

                // SetCellEditable acts on rows that exist, so this must come after
                // LoadFromDataSource has filled the matrix.
                EnableDisableCells(pfForm);
                SetSeriesComboBoxes(pfForm);
                // The header values are read from sapForm, which is still open at this point; the
                // finally block closes it.
                SetInformation(sapForm, pfForm);
                SetConsolidationUserDataSources(pfForm);

                pfForm.EnableFormatSearch();

                columns = pfMtx.Columns;
                // For each user column with a search picker, every matrix row from 1 to RowCount
                // is clicked and its picker opened. Each iteration nulls its references after
                // releasing them, so the finally block does not release them twice.
                foreach (UserDataField field in userFieldsList)
                {
                    string alias = string.Format("U_{0}", field.Name);
                    for (int i = 1; i <= pfMtx.RowCount; i++)
                    {
                        cell = columns.Item(alias).Cells.Item(i);
                        editText = cell.Specific as EditText;
                        if (editText != null && editText.PickerType == BoPickerType.pt_Search)
                        {
                            cell.Click();
                            editText.ClickPicker();
                        }
                        Memory.ReleaseComObject(editText, cell);
                        editText = null;
                        cell = null;
                    }
                }
            }
            catch (Exception e)
            {
                // The flag makes the finally block close the custom form. The message is built
                // from a translated template holding the exception text, shown on the status bar
                // and also registered with ExceptionHandler.
                error = true;
                string message = string.Format(Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_InitializationException"), e.Message);
                ConnectionHolder.Application.SetStatusBarMessage(message, BoMessageTime.bmt_Medium);
                ExceptionHandler.RegisterError(message, true, e);
            }
            finally
            {
                if (sapForm != null)
                {
                    sapForm.Close();
                }

                if (error)
                {
                    if (pfForm != null)
                    {
                        pfForm.Close();
                    }
                }
                else if (pfForm != null)
                {
                    pfForm.Freeze(false);
                }
                // Each picker loop iteration releases its own COM objects. Only those of an
                // interrupted iteration and the columns collection are still held here.
                Memory.ReleaseComObject(editText, cell, columns);
            }
        }

        /// <summary>
        /// Enables title sorting for every column except the one with unique ID "2", whose setting
        /// is left unchanged.
        /// </summary>
        public static void SetSorting(Matrix pfMtx)
        {
            foreach (SAPbouiCOM.Column column in pfMtx.Columns)
            {
                if (column.UniqueID != "2")
                {
                    column.TitleObject.Sortable = true;
                }
            }
        }

        /// <summary>
        /// Fills column "14" of matrix "3" with item groups as code and description pairs, and
        /// column "13" with manufacturers. Each list is added only when it has entries, and values
        /// are appended to whatever the columns already hold.
        /// </summary>
        public static void InitializeColumnComboBoxes(Form form)
        {
            List<CodeDescriptionContainer> itemGroups = ItemUtils.GetItemGroups(string.Empty);

            if (itemGroups.Count > 0)
            {
                ValidValues validValues = (form.Items.Item("3").Specific as Matrix).Columns.Item("14").ValidValues;

                foreach (CodeDescriptionContainer codeDescription in itemGroups)
                {
                    validValues.Add(codeDescription.Code, codeDescription.Description);
                }
            }

            Dictionary<string, string> manufacturers = GetManufacturers();
            if (manufacturers.Count > 0)
            {
                ValidValues valuesCollection = (form.Items.Item("3").Specific as Matrix).Columns.Item("13").ValidValues;

                foreach (KeyValuePair<string, string> pair in manufacturers)
                {
                    valuesCollection.Add(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Reads FirmCode and FirmName from all OMRC rows, with no parameters, into a code-to-name
        /// dictionary. An empty table gives an empty dictionary, and a repeated FirmCode would make
        /// Dictionary.Add throw.
        /// </summary>
        private static Dictionary<string, string> GetManufacturers()
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OMRC";
            qm.SetSimpleResultFields(new string[] { "FirmCode", "FirmName" });

            var manufacturers = new Dictionary<string, string>(1);

            using (CTRecordset recordSet = qm.ExecuteSimpleParameters(string.Empty))
            {
                int recordCount = recordSet.RecordCount;
                if (recordCount == 0)
                    return manufacturers;

                // Each pass reads the current record and only then calls MoveNext, so exactly
                // RecordCount rows are read, starting from the first.
                for (int i = 0; i < recordCount; i++)
                {
                    manufacturers.Add(recordSet.Fields.Item("FirmCode").Value.ToString(), recordSet.Fields.Item("FirmName").Value);
                    recordSet.MoveNext();
                }

                return manufacturers;
            }
        }

        /// <summary>
        /// Accepts only events whose form type is "65217", matching the EnableEvent attribute on
        /// the class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "65217";
        }

        #endregion

        #region user definition

        /// <summary>
        /// Writes "Y" or "N" into the ConsPurDoc, ConsInvReq and ConsManOrd user data sources from
        /// the configured defaults. The COM objects are released in the finally block even if the
        /// lookup throws.
        /// </summary>
        public static void SetConsolidationUserDataSources(Form form)
        {
            DataSource formDataSource = form.DataSources;
            UserDataSources userDataSources = formDataSource.UserDataSources;
            UserDataSource cPurDoc = userDataSources.Item("ConsPurDoc");
            UserDataSource cInvReq = userDataSources.Item("ConsInvReq");
            UserDataSource cManOrd = userDataSources.Item("ConsManOrd");

            try
            {
                Dictionary<string, bool> consolidateDefaultValues = GetConsolidateDefaultValues();
                cPurDoc.ValueEx = consolidateDefaultValues["PUR"] ? "Y" : "N";
                cInvReq.ValueEx = consolidateDefaultValues["INV"] ? "Y" : "N";
                cManOrd.ValueEx = consolidateDefaultValues["MOR"] ? "Y" : "N";
            }
            finally
            {
                Memory.ReleaseComObject(cManOrd, cInvReq, cPurDoc, userDataSources, formDataSource);
            }
        }

        /// <summary>
        /// Every flag starts false and stays false when the configuration table has no rows.
        /// Otherwise only the first record is read, and a flag is true only if its field equals "Y"
        /// exactly. The keys PUR, INV and MOR must match the lookups in
        /// SetConsolidationUserDataSources, or the indexer there throws.
        /// </summary>
        private static Dictionary<string, bool> GetConsolidateDefaultValues()
        {
            var consolidate = new Dictionary<string, bool>(1);
            consolidate.Add("PUR", false);
            consolidate.Add("INV", false);
            consolidate.Add("MOR", false);

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_CONFIG";
            qm.SetSimpleResultFields(new string[] { "U_DfltPurchaseCons", "U_DfltInventoryCons", "U_DfltProdCons" });

            using (CTRecordset recordSet = qm.ExecuteSimpleParameters(string.Empty))
            {
                if (recordSet.RecordCount == 0)
                    return consolidate;

                consolidate["PUR"] = recordSet.Fields.Item("U_DfltPurchaseCons").Value == "Y";
                consolidate["INV"] = recordSet.Fields.Item("U_DfltInventoryCons").Value == "Y";
                consolidate["MOR"] = recordSet.Fields.Item("U_DfltProdCons").Value == "Y";
                return consolidate;
            }
        }

        /// <summary>
        /// Copies the planning horizon and calculated values from edit items "1250000219" and
        /// "1250000222" of the standard form into the PlanHor and Calculated user data sources of
        /// the custom form.
        /// </summary>
        private void SetInformation(Form sapForm, Form pfForm)
        {
            DataSource formDataSource = pfForm.DataSources;
            UserDataSources userDataSources = formDataSource.UserDataSources;
            SAPbouiCOM.UserDataSource planHorizon = userDataSources.Item("PlanHor");
            SAPbouiCOM.UserDataSource calculated = userDataSources.Item("Calculated");

            Items formItems = sapForm.Items;
            SAPbouiCOM.Item planHorizonItem = formItems.Item("1250000219");
            SAPbouiCOM.EditText planHorizonEdit = planHorizonItem.Specific as SAPbouiCOM.EditText;
            SAPbouiCOM.Item calculatedItem = formItems.Item("1250000222");
            SAPbouiCOM.EditText calculatedEdit = calculatedItem.Specific as SAPbouiCOM.EditText;
            try
            {
                planHorizon.ValueEx = planHorizonEdit.Value;
                calculated.ValueEx = calculatedEdit.Value;
            }
            finally
            {
                Memory.ReleaseComObject(calculatedEdit, calculatedItem, planHorizonEdit, planHorizonItem, formItems, calculated, planHorizon, userDataSources, formDataSource);
            }
        }

        #endregion

        #region combobox series methods

        /// <summary>
        /// Maps a series combo ID to its document type and returns that type's series from the
        /// manager. An unknown combo ID, or a type with no entry in UserSeries, gives an empty
        /// dictionary, so the combo stays empty.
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

            return new Dictionary<string, string>(1);
        }

        /// <summary>
        /// Permissions are initialized before the user's series are retrieved. Each combo then
        /// shows descriptions only, receives its series, and preselects the default series for the
        /// object code mapped to its ID.
        /// </summary>
        public static void SetSeriesComboBoxes(Form form)
        {
            var seriesManager = new OrderRecommendationSeriesManager();
            seriesManager.InitializeUserPermissions();
            seriesManager.RetrieveUserSeries();

            List<string> comboBoxIds = new List<string>() {
                "PurRqSrCmb",
                "PurQuSrCmb",
                "PurOrSrCmb",
                "InvRqSrCmb",
                "ManOrSrCmb"
            };

            Dictionary<string, string> objectCodes = new Dictionary<string, string>
            {
                { "PurRqSrCmb", "1470000113" },
                { "PurQuSrCmb", "540000006" },
                { "PurOrSrCmb", "22" },
                { "InvRqSrCmb", "1250000001" },
                { "ManOrSrCmb", "DORBEFEN_ManufacOrd" }
            };

            Items formItems = form.Items;

            try
            {
                foreach (string comboBoxId in comboBoxIds)
                {
                    SAPbouiCOM.Item item = formItems.Item(comboBoxId);
                    SAPbouiCOM.ComboBox cmb = item.Specific as ComboBox;
                    SAPbouiCOM.ValidValues validValues = cmb.ValidValues;

                    try
                    {
                        // ExpandType is set even when no series are added, so the combo's display
                        // mode does not depend on whether it has values.
                        cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                        Dictionary<string, string> documentSeries = GetDocumentSeries(seriesManager, comboBoxId);
                        foreach (var series in documentSeries)
                        {
                            validValues.Add(series.Key, series.Value);
                        }

                        int defaultSeriesId = 0;
                        var defaultSeriesForDocument = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), objectCodes[comboBoxId], ref defaultSeriesId);

                        // With no values nothing is selected. Otherwise index 0 is used unless the
                        // default series is in the list. For example, with keys "10", "15", "20"
                        // and default 15, index 1 is selected; with default 99, index 0 is
                        // selected.
                        if (validValues.Count > 0)
                        {
                            int index = 0;
                            if (documentSeries.Keys.Contains(defaultSeriesForDocument.ToString()))
                            {
                                // The index is counted in documentSeries, the same order used to
                                // add the values. It therefore matches the combo only while the
                                // combo had no values before this method ran.
                                index = documentSeries.Keys.ToList().IndexOf(defaultSeriesForDocument.ToString());
                            }

                            cmb.Select(index, BoSearchKey.psk_Index);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(validValues, cmb, item);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(formItems);
            }
        }

        #endregion

        /// <summary>
        /// Sets cell editability per row from the "8" value in OrdRecDT; data table row i is matrix
        /// row i + 1. Type "T" rows get an editable column "1250002012", and type "W" rows get a
        /// locked column "12". For W and T rows, columns "1470002016", "4" and "18" are locked.
        /// Other rows depend on DefUnitGrp: when it is empty or "-1", "1470002016" is locked while
        /// "4" and "18" are editable, and otherwise the reverse applies.
        /// </summary>
        public static void EnableDisableCells(Form form)
        {
            DataSource formDataSource = form.DataSources;
            DataTables dataTables = formDataSource.DataTables;
            DataTable dataTable = dataTables.Item("OrdRecDT");
            DataRows dataTableRows = dataTable.Rows;
            Items formItems = form.Items;
            SAPbouiCOM.Item matrixItem = formItems.Item("3");
            Matrix pfMtx = matrixItem.Specific as SAPbouiCOM.Matrix;
            CommonSetting pfMtxSettings = pfMtx.CommonSetting;

            try
            {
                // Column positions are looked up by unique ID, because SetCellEditable needs an
                // index and the layout can change when columns are added or configured.
                int fromWhsColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("1250002012", pfMtx);
                int whsColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("12", pfMtx);
                int prodStandardColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("1470002016", pfMtx);
                int revColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("4", pfMtx);
                int packUnitColumnIndex = OrderRecommendationDataTransferer.GetColumnIndex("18", pfMtx);

                int rowsCount = dataTableRows.Count;

                // If any call throws, the catch ends the loop. The row that failed and every row
                // after it keep the editability they had before.
                for (int i = 0; i < rowsCount; i++)
                {
                    string type = dataTable.GetValue("8", i).ToString();

                    pfMtxSettings.SetCellEditable(i + 1, fromWhsColumnIndex, type == "T");
                    pfMtxSettings.SetCellEditable(i + 1, whsColumnIndex, type != "W");

                    if (type == "W" || type == "T")
                    {
                        pfMtxSettings.SetCellEditable(i + 1, prodStandardColumnIndex, false);
                        pfMtxSettings.SetCellEditable(i + 1, revColumnIndex, false);
                        pfMtxSettings.SetCellEditable(i + 1, packUnitColumnIndex, false);
                    }
                    else
                    {
                        string prodUnit = dataTable.GetValue("DefUnitGrp", i).ToString();
                        if (String.IsNullOrEmpty(prodUnit) || prodUnit == "-1")
                        {
                            pfMtxSettings.SetCellEditable(i + 1, prodStandardColumnIndex, false);
                            pfMtxSettings.SetCellEditable(i + 1, revColumnIndex, true);
                            pfMtxSettings.SetCellEditable(i + 1, packUnitColumnIndex, true);
                        }
                        else
                        {
                            pfMtxSettings.SetCellEditable(i + 1, prodStandardColumnIndex, true);
                            pfMtxSettings.SetCellEditable(i + 1, revColumnIndex, false);
                            pfMtxSettings.SetCellEditable(i + 1, packUnitColumnIndex, false);
                        }
                    }
                }
            }
            catch
            { }
            finally
            {
                Memory.ReleaseComObject(pfMtxSettings, pfMtx, matrixItem, formItems, dataTableRows, dataTable, dataTables, formDataSource);
            }
        }
    }
}
