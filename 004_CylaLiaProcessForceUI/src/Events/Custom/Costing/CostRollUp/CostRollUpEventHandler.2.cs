/*
 * Handles the item events of the cost roll-up form. Link buttons open a bill of materials, Choose
 * check boxes are toggled in the warehouse and cost-category matrices, choose-from-lists fill the
 * from/to item codes, and a matrix link opens a cost category. The roll-up button reads the form's
 * user data sources and its two data tables into RollUpParameters, runs RollUpManager on a
 * background task and reports counts and errors in a message box. The private helpers gather
 * allowed items and their BOM codes from the database, recurse through semi-finished goods by BOM
 * code, and use GetSqlStatementPart2 to split value lists into quoted batches of 1000.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.i18N;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CylaLia.ProcessForce.API.Costing.New;
using CylaLia.ProcessForce.API.Queries;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollUp
{
    /// <summary>
    /// Same form type string that HandleEvent compares FormTypeEx against.
    /// </summary>
    [EnableEvent("DORBEFEN_CostRollUp")]
    class CostRollUpEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public CostRollUpEventHandler()
        {

        }

        /// <summary>
        /// Turns the FromLnk and ToLnk arrows into shortcuts to the item's bill of materials.
        /// Bubbling is stopped only when a BOM code is found and the form opened. With no BOM, or
        /// when the lookup or open throws before SetBubbleEvent, the press bubbles on as usual.
        /// Errors are registered rather than rethrown.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "FromLnk")
                {
                    try
                    {
                        var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm").ValueEx;
                        // The BOM code is only an existence check; the form below is opened by
                        // item code and default revision, not by this code.
                        var bomCode = new CostingBaseQueries().GetBomWithDefaultRevisionCode("", itemCode);
                        var revision = MaintainableItemTools.GetDefaultRevision("", itemCode);
                        if (!string.IsNullOrEmpty(bomCode))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                else if (itemEvent.ItemUID == "ToLnk")
                {
                    // Same as the FromLnk branch, but reads the item code from the ToItm data
                    // source.
                    try
                    {
                        var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm").ValueEx;
                        var bomCode = new CostingBaseQueries().GetBomWithDefaultRevisionCode("", itemCode);
                        var revision = MaintainableItemTools.GetDefaultRevision("", itemCode);
                        if (!string.IsNullOrEmpty(bomCode))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var Sbo_Form = FormUID;
                // Row 0 is the column header, so a header click toggles every row at once. The
                // direction depends on what CostRollUpTools.GetCheckingStatus reports for the
                // Choose column: either all rows become N or all become Y. The matrix is then
                // reloaded from the data table so the grid shows the new values.
                if (itemEvent.ItemUID == "WhsMtx" && (itemEvent.ColUID == "Choose"))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    SAPbouiCOM.DataTable dt = form.DataSources.DataTables.Item("Warehouses");
                    if (itemEvent.Row == 0)
                    {
                        if (CostRollUpTools.GetCheckingStatus(dt, "Choose"))
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                dt.SetValue("Choose", i, "N");
                            }
                        }
                        else
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                dt.SetValue("Choose", i, "Y");
                            }
                        }
                        (form.Items.Item("WhsMtx").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx();
                    }
                    else if (itemEvent.Row <= dt.Rows.Count)
                    {
                        if (dt.GetValue("Choose", itemEvent.Row - 1) == "Y")
                        {
                            dt.SetValue("Choose", itemEvent.Row - 1, "N");
                        }
                        else
                        {
                            dt.SetValue("Choose", itemEvent.Row - 1, "Y");
                        }
                    }
                }
                else if (itemEvent.ItemUID == "CostMtx")
                {
                    if (itemEvent.ColUID == "Choose")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        SAPbouiCOM.DataTable dt = form.DataSources.DataTables.Item("CostCtg");
                        if (itemEvent.Row == 0)
                        {
                            if (CostRollUpTools.GetCheckingStatus(dt, "Choose"))
                            {
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    dt.SetValue("Choose", i, "N");
                                }
                            }
                            else
                            {
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    dt.SetValue("Choose", i, "Y");
                                }
                            }
                            (form.Items.Item("CostMtx").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx();
                        }
                        else if (itemEvent.Row <= dt.Rows.Count)
                        {
                            if (dt.GetValue("Choose", itemEvent.Row - 1) == "Y")
                            {
                                dt.SetValue("Choose", itemEvent.Row - 1, "N");
                            }
                            else
                            {
                                dt.SetValue("Choose", itemEvent.Row - 1, "Y");
                            }
                        }
                    }
                }
                else if (itemEvent.ItemUID == "2")
                {
                    // Pressing item 2 closes the form after the press has been processed.
                    itemEvent.CurrentForm.Close();
                }
                else if (itemEvent.ItemUID == "RunNewBtn")
                {
                    // itemEvent is a ref parameter, and C# does not allow ref parameters inside a
                    // lambda, so it is copied to a local for the task.
                    var tempItemEvent = itemEvent;
                    // The roll-up runs on a thread-pool task that is not awaited, so this handler
                    // returns at once. The exception rethrown in the catch below ends the task and
                    // does not reach this method.
                    Task.Run(() =>
                    {
                        // This check comes before the try block, so the early return skips the
                        // finally that re-enables the button and releases COM objects; none of
                        // those objects have been fetched yet at this point.
                        if (DataLayer.GetLayerState("") != DataLayerState.Full)
                        {
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetSystemMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataLayerDisabled"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            return;
                        }

                        // The form's COM objects are fetched once up front so the finally block
                        // can release the same instances.
                        var frm = tempItemEvent.CurrentForm;
                        var ds = frm.DataSources;
                        var uds = ds.UserDataSources;
                        var dt = ds.DataTables;
                        var its = frm.Items;
                        var bt = its.Item("RunNewBtn");
                        var dtCosCtg = dt.Item("CostCtg");
                        var dtWhs = dt.Item("Warehouses");
                        try
                        {
                            // The button is disabled for the whole run so the roll-up cannot be
                            // started twice. The finally block re-enables it whether the run
                            // succeeds or throws.
                            bt.Enabled = false;

                            // The check boxes store Y/N strings; any other value, including empty,
                            // counts as false.
                            var calOS = uds.Item("OverStr").ValueEx == "Y" ? true : false;
                            var useFgBt = uds.Item("UseBtSize").ValueEx == "Y" ? true : false;
                            var useCpAvgOwnCost = uds.Item("CalCprCost").ValueEx == "Y" ? true : false;
                            var useScrAvgOwnCost = uds.Item("CalScrCost").ValueEx == "Y" ? true : false;
                            // Item-property filter SQL built for this form's UID, the same UID
                            // that BindForms links to the properties form opened from PrpsBtn.
                            string itemPropertiesSqlQuery = ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true);

                            var itmGrpID = uds.Item("ItmGrpCd").ValueEx;
                            var fromCode = uds.Item("FrItm").ValueEx;
                            var toCode = uds.Item("ToItm").ValueEx;

                            List<string> costCats = new List<string>();
                            List<string> warehouses = new List<string>();

                            // Only rows whose Choose value is exactly Y and whose Code is
                            // non-empty are kept. For example, rows (Y,A), (N,B) and (Y,"") yield
                            // [A]. Either list may end up empty and is passed on as is.
                            for (int r = 0; r < dtCosCtg.Rows.Count; r++)
                            {
                                var checking = (dtCosCtg.GetValue("Choose", r) == "Y") ? 1 : 0;
                                string code = dtCosCtg.GetValue("Code", r);

                                if (checking != 0 && !string.IsNullOrEmpty(code))
                                {
                                    costCats.Add(code);

                                }
                            }

                            for (int r = 0; r < dtWhs.Rows.Count; r++)
                            {
                                var checking = (dtWhs.GetValue("Choose", r) == "Y") ? 1 : 0;
                                string code = dtWhs.GetValue("Code", r);

                                if (checking != 0 && !string.IsNullOrEmpty(code))
                                {
                                    warehouses.Add(code);
                                }
                            }

                            // The manager is configured with the settings, given the costing data
                            // exporter, and only then run.
                            var machine = new RollUpManager("");
                            var settings = new RollUpParameters
                            {
                                CostCategories = costCats,
                                Warehouses = warehouses,
                                OverStructure = calOS,
                                ItemCodeFrom = fromCode,
                                ItemCodeTo = toCode,
                                UseCoproductOwnCost = useCpAvgOwnCost,
                                UseScrapOwnCost = useScrAvgOwnCost,
                                UseFGBatchSize = useFgBt,
                                ItmGrpID = itmGrpID,
                                SqlProperties = itemPropertiesSqlQuery
                            };

                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_CostRollUp_RollUpStarted");

                            machine.Configure(settings);
                            machine.WithExport<CylaLia.ProcessForce.API.Costing.New.Export.CostingDataExporter>();

                            var result = machine.Run();

                            // The denominator is the items flagged HasToBeCalculated, and the
                            // numerator is those of them marked calculated. With 10 to calculate
                            // and 7 done, the box shows 7/10 succeeded and 3/10 not rolled. items
                            // is a deferred LINQ query, so every Count() re-runs the filter over
                            // the returned sequence.
                            var items = machine.GetAllCosingData().Where(p => p.HasToBeCalculated);
                            var success = items.Where(p => p.IsCalcuated).Count();

                            Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_CostRollUp_RollUpFinished");

                            var sb = new System.Text.StringBuilder();

                            sb.AppendLine(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_RollUpFinished"));
                            sb.AppendLine(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_SuccessItems") + string.Format(" {0}/{1}", success, items.Count()));
                            sb.AppendLine(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_NoRolledItems") + string.Format(" {0}/{1}", (items.Count() - success), items.Count()));

                            // Any errors from the run result are appended one per line after the
                            // counts.
                            if (result.Errors != null && result.Errors.Any())
                            {
                                foreach (Core.Exceptions.Error err in result.Errors)
                                {
                                    sb.AppendLine(err.Message);
                                }
                            }

                            // Summary of the whole run, shown once the roll-up has finished or
                            // failed.
                            Core.Connection.ConnectionHolder.Application.MessageBox(sb.ToString(), button1: "Ok");

                        }
                        catch (Exception ex)
                        {
                            // The failure is reported in both a message box and the status bar,
                            // with a translated prefix and the exception text. The exception is
                            // then rethrown inside the task.
                            Core.Connection.ConnectionHolder.Application.MessageBox($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_RollUpError")} - {ex.Message}", button1: "Ok");
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CostRollUp_RollUpError")} - {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            throw;
                        }
                        finally
                        {
                            bt.Enabled = true;

                            // Releases the button, item collection, data tables and data sources
                            // fetched at the start of the task.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bt, its, dtCosCtg, dtWhs, dt, uds, ds);
                        }
                    });
                }
                else if (itemEvent.ItemUID == "PrpsBtn")
                {
                    // Opens the item properties selection form and binds it to this form by unique
                    // IDs. This binding lets GetSqlQuery(FormUID, …) in the roll-up find the
                    // chosen properties. The child form's data is loaded according to this form's
                    // TypeEx.
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    SAPbouiCOM.Form childFrm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                    String childUID = childFrm.UniqueID;
                    ItemPropertiesDataTransferer.BindForms(Sbo_Form, childUID);
                    ItemPropertiesFormData.LoadData(childFrm, form.TypeEx);
                }
                else if (itemEvent.ItemUID == "OverStrCbx")
                {
                    // Both branches reset the three dependent options to N, so toggling OverStr
                    // always clears earlier choices. When checked, their check boxes are enabled;
                    // when unchecked, they are disabled. These options can therefore be set only
                    // while OverStr is Y.
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    var checking = form.DataSources.UserDataSources.Item("OverStr").ValueEx == "Y" ? true : false;
                    if(checking == true)
                    {
                        form.DataSources.UserDataSources.Item("UseBtSize").ValueEx = "N";
                        form.Items.Item("UseBatSCbx").Enabled = true;

                        form.DataSources.UserDataSources.Item("CalCprCost").ValueEx = "N";
                        form.Items.Item("CprCostCbx").Enabled = true;

                        form.DataSources.UserDataSources.Item("CalScrCost").ValueEx = "N";
                        form.Items.Item("ScrCostCbx").Enabled = true;
                    }
                    else if(checking == false)
                    {
                        form.DataSources.UserDataSources.Item("UseBtSize").ValueEx = "N";
                        form.Items.Item("UseBatSCbx").Enabled = false;

                        form.DataSources.UserDataSources.Item("CalCprCost").ValueEx = "N";
                        form.Items.Item("CprCostCbx").Enabled = false;

                        form.DataSources.UserDataSources.Item("CalScrCost").ValueEx = "N";
                        form.Items.Item("ScrCostCbx").Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the ItemCode of the first selected row into FrItm or ToItm, depending on which
        /// choose-from-list fired. Rows after the first are ignored. A null or empty selection
        /// leaves both fields unchanged. Errors are registered instead of rethrown.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;

                    if (oCFLEvento.SelectedObjects != null)
                    {
                        if (oCFLEvento.SelectedObjects.Rows.Count > 0)
                        {
                            if (oCFLEvento.ChooseFromListUID == "CFL_FromItemCode")
                            {
                                var oFrItem = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FrItm");
                                oFrItem.ValueEx = oCFLEvento.SelectedObjects.GetValue("ItemCode", 0);
                            }
                            else if (oCFLEvento.ChooseFromListUID == "CFL_ToItemCode")
                            {
                                var oFrItem = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ToItm");
                                oFrItem.ValueEx = oCFLEvento.SelectedObjects.GetValue("ItemCode", 0);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the link arrow in the Code column of the cost-category matrix. The row's
        /// TableCode is read from the data table (Row - 1, because matrix rows are 1-based), and
        /// the cost category master data form opens when that code is non-empty. Bubbling is
        /// stopped in every case, including errors, so the default link action never runs.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "CostMtx" && itemEvent.ColUID == "Code")
                {
                    try
                    {
                        var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("CostCtg");
                        string code = dt.GetValue("TableCode", (itemEvent.Row - 1));
                        if (!string.IsNullOrEmpty(code))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", code, ObjectTypes.CostCategory, false);

                        }
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Limits this handler to forms whose TypeEx equals the cost roll-up form type.
                var handled = itemEvent.FormTypeEx == "DORBEFEN_CostRollUp";
                return handled;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Expands a list of item codes into AllowedItem records. The codes are queried in batches
        /// of up to 1000, and each batch's rows are added in recordset order. Every non-empty BOM
        /// code from a batch is then expanded through ExtractSemiGoods, and those results are
        /// appended right after the batch. An empty input returns an empty list without querying.
        /// </summary>
        private List<AllowedItem> ExtractAllowedItems(List<string> allowedItems)
        {
            List<AllowedItem> records = new List<AllowedItem>(1);

            if (allowedItems.Count <= 0)
            {
                return records;
            }

            foreach (var ss in GetSqlStatementPart2(allowedItems))
            {
                // The using block disposes each batch's recordset before the next batch is
                // queried.
                using (CylaLia.Core.DI.Database.CTRecordset recordSet = new CostingBaseQueries().GetRollUpAllowedItems("", ss))
                {
                    var totalCount = recordSet.RecordCount;
                    // A batch that matches nothing adds no records and triggers no semi-goods
                    // lookup.
                    if (recordSet.RecordCount == 0)
                    {
                        continue;
                    }

                    List<string> innerAllowedItems = new List<string>(1);

                    for (int i = 0; i < totalCount; i++)
                    {
                        var itemCode = recordSet.Fields.Item($"ItemCode").Value;
                        var bomCode = recordSet.Fields.Item($"BomCode").Value;

                        records.Add(new AllowedItem { ItemCode = itemCode, BillOfMaterialsCode = bomCode });


                        if (!string.IsNullOrEmpty(bomCode))
                        {
                            innerAllowedItems.Add(bomCode);
                        }

                        // Advances the cursor after both fields have been read, so each iteration
                        // reads a fresh row.
                        recordSet.MoveNext();

                        // True at i = 0, 200, 400 and so on. On a DIRECT connection this calls
                        // RemoveWindowsMessage for pending bo_WM_TIMER messages during long reads.
                        if ((i % 200) == 0 && ConnectionHolder.ConType == ConnectionType.DIRECT)
                        {
                            ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                        }
                    }

                    if (innerAllowedItems.Count > 0)
                    {
                        records.AddRange(ExtractSemiGoods(innerAllowedItems));
                    }
                }
            }

            return records;
        }


        /// <summary>
        /// Single-query variant of ExtractAllowedItems. It is given tempTableName and an open
        /// DbConnection instead of code batches, so allowedItems only decides whether the query
        /// runs at all. Rows are read the same way, and their BOM codes are expanded through
        /// ExtractSemiGoods in one call after the loop.
        /// </summary>
        private List<AllowedItem> ExtractAllowedItemsQuick(List<string> allowedItems, System.Data.Common.DbConnection conn, string tempTableName)
        {
            List<AllowedItem> records = new List<AllowedItem>(1);

            if (allowedItems.Count <= 0)
            {
                return records;
            }

            using (CylaLia.Core.DI.Database.CTRecordset recordSet = Query.CostingQueries.GetRollUpAllowedItems2("", tempTableName, conn))
            {
                var totalCount = recordSet.RecordCount;
                List<string> innerAllowedItems = new List<string>(1);

                for (int i = 0; i < totalCount; i++)
                {
                    var itemCode = recordSet.Fields.Item($"ItemCode").Value;
                    var bomCode = recordSet.Fields.Item($"BomCode").Value;

                    records.Add(new AllowedItem { ItemCode = itemCode, BillOfMaterialsCode = bomCode });


                    if (!string.IsNullOrEmpty(bomCode))
                    {
                        innerAllowedItems.Add(bomCode);
                    }

                    recordSet.MoveNext();

                    if ((i % 200) == 0 && ConnectionHolder.ConType == ConnectionType.DIRECT)
                    {
                        ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                    }
                }

                if (innerAllowedItems.Count > 0)
                {
                    records.AddRange(ExtractSemiGoods(innerAllowedItems));
                }


            }

            return records;
        }

        
        /// <summary>
        /// Expands BOM codes into the semi-finished goods returned by GetRollUpAllowedSemiGoods, in
        /// batches of up to 1000 codes. It recurses on the BOM codes those rows carry, so depth
        /// follows BOM nesting. Recursion stops when a level returns no rows or only empty BOM
        /// codes. Records from deeper levels follow their parent batch in the list.
        /// </summary>
        private List<AllowedItem> ExtractSemiGoods(List<string> allowedBomCodes)
        {
            List<AllowedItem> records = new List<AllowedItem>(1);

            if (allowedBomCodes.Count <= 0)
            {
                return records;
            }

            foreach (var ss in GetSqlStatementPart2(allowedBomCodes))
            {
                using (CylaLia.Core.DI.Database.CTRecordset recordSet = new CostingBaseQueries().GetRollUpAllowedSemiGoods("", ss))
                {
                    var totalCount = recordSet.RecordCount;
                    if (recordSet.RecordCount == 0)
                    {
                        continue;
                    }

                    List<string> innerAllowedItems = new List<string>(1);

                    for (int i = 0; i < totalCount; i++)
                    {
                        var itemCode = recordSet.Fields.Item($"ItemCode").Value;
                        var bomCode = recordSet.Fields.Item($"BomCode").Value;

                        records.Add(new AllowedItem { ItemCode = itemCode, BillOfMaterialsCode = bomCode });


                        if (!string.IsNullOrEmpty(bomCode))
                        {
                            innerAllowedItems.Add(bomCode);
                        }

                        recordSet.MoveNext();

                        // Same timer-message removal as in the item loops, but every 50 rows
                        // instead of every 200.
                        if ((i % 50) == 0 && ConnectionHolder.ConType == ConnectionType.DIRECT)
                        {
                            ConnectionHolder.Application.RemoveWindowsMessage(BoWindowsMessageType.bo_WM_TIMER, true);
                        }
                    }

                    if (innerAllowedItems.Count > 0)
                    {
                        records.AddRange(ExtractSemiGoods(innerAllowedItems));
                    }
                }
            }
            return records;
        }

        /// <summary>
        /// Builds one comma-separated list of quoted literals and doubles embedded single quotes.
        /// For example, [A, O'B] becomes n'A', n'O''B' on non-HANA databases; on SAP HANA the
        /// prefix is N. An empty list gives an empty string.
        /// </summary>
        private string GetSqlStatementPart(List<string> values)
        {
            if (values.Count <= 0)
            {
                return "";
            }

            var prefix = ConnectionHolder.DbType == DatabaseType.SAPHANA ? "N" : "n";

            var sb = new System.Text.StringBuilder();
            bool isFirst = true;
            foreach (var value in values)
            {

                if (isFirst)
                {
                    sb.Append($"{prefix}'{value.Replace("'", "''")}'");
                    isFirst = false;
                }
                else
                {
                    sb.Append($", {prefix}'{value.Replace("'", "''")}'");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same quoting as GetSqlStatementPart, but split into strings of at most 1000 values. For
        /// 2500 values, counter % 1000 == 0 marks the first value of each batch, which gets no
        /// leading comma. A string is emitted when counter reaches 1000, 2000 and then 2500 (the
        /// end), so the batches hold 1000, 1000 and 500 values. An empty input returns a single
        /// empty string rather than an empty list.
        /// </summary>
        private List<string> GetSqlStatementPart2(List<string> values)
        {
            List<string> records = new List<string>(1);

            if (values.Count <= 0)
            {
                records.Add("");
                return records;
            }

            var prefix = ConnectionHolder.DbType == DatabaseType.SAPHANA ? "N" : "n";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int counter = 0, batchCount = 1000, allCount = values.Count;
            foreach (var value in values)
            {
                if (counter % batchCount == 0)
                {
                    sb.Append($"{prefix}'{value.Replace("'", "''")}'");
                }
                else
                {
                    sb.Append($", {prefix}'{value.Replace("'", "''")}'");
                }
                counter++;

                if ((counter % batchCount == 0) || counter == allCount)
                {
                    records.Add(sb.ToString());
                    sb = new System.Text.StringBuilder();
                }
            }

            return records;
        }
    }
}
