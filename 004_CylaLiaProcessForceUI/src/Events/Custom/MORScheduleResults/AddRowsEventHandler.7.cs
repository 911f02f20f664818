/*
 * Handles the events of the add-rows form (type "DORBEFEN_ADDMORROWS"), whose grid "AddRowGrd" is
 * bound to the "Data" data table, and turns its rows into planned manufacturing orders added to
 * the schedule result model of a parent form. Choose-from-list picks fill item, name, revision,
 * default routing and quantity, and keep a spare row after the last filled one. Before the routing
 * list opens it is limited to routings available for the row's item and revision; the revision
 * list is replaced by a single-select data selector whose answer comes back through
 * OnDataSelectionAfter. Pressing "AddRows" checks required dates, resolves BOM codes in bulk,
 * builds an order per filled row together with the child orders it returns, reloads the parent
 * form and closes this one. The parent form's ID and its "Model" are read from FormDataHolder, so
 * they must be stored there under this form's and the parent's unique IDs before the button is
 * pressed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Tools;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    partial class AddRowsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Branches on the choose-from-list ID: the item-code and item-name lists are handled the
        /// same way, and the routing list writes only the routing. After any branch, including an
        /// unhandled list ID, a trailing empty row is kept after the event row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "ItmCodeCFL")
            {
                // A null selection, such as a cancelled list, returns before anything is written,
                // so the trailing-row step at the end does not run either.
                DataTable selectedValue = itemEvent.CFL_Event.SelectedObjects;
                if (selectedValue == null)
                    return;
                for (int i = 0; i < itemEvent.CFL_Event.SelectedObjects.Rows.Count; ++i)
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    // A multi-row pick fills consecutive rows starting at the clicked row: picking
                    // 3 items on row 2 writes rows 2, 3 and 4. A pass that fills the last row adds
                    // one, so the next index already exists.
                    dataTable.SetValue("ItemCode", itemEvent.Row + i, selectedValue.GetValue("U_ItemCode", i));
                    dataTable.SetValue("ItemName", itemEvent.Row + i, selectedValue.GetValue("U_Description", i));
                    dataTable.SetValue("Revision", itemEvent.Row + i, selectedValue.GetValue("U_Revision", i));

                    // Reads U_RtgCode from "@DORBEFEN_BOM11" where Code equals the picked object's
                    // Code and U_IsDefault is "Y", so the row gets the default routing; the value
                    // comes from the recordset's current (first) record.
                    var qm = new QueryManager();
                    qm.SimpleTableName = "@DORBEFEN_BOM11";
                    qm.SimpleReultFields = new string[] { "U_RtgCode" };
                    qm.SimpleWhereFields = new string[] { "Code", "U_IsDefault" };
                    string value;
                    using (CTRecordset rs = qm.ExecuteSimpleParameters("", selectedValue.GetValue("Code", i), "Y"))
                        value = rs.Fields.Item("U_RtgCode").Value;
                    dataTable.SetValue("Routing", itemEvent.Row + i, value);

                    // Quantity starts at 1 because the "AddRows" handler creates no order for a
                    // row whose quantity is not above zero.
                    dataTable.SetValue("Quantity", itemEvent.Row + i, 1);
                    // Adds one row once the row just written is the last: with 3 rows, Row 2 and i
                    // 0, 3 <= 3 holds and a fourth row is added.
                    if (dataTable.Rows.Count <= itemEvent.Row + i + 1)
                        dataTable.Rows.Add(1);
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "ItmNameCFL")
            {
                DataTable selectedValue = itemEvent.CFL_Event.SelectedObjects;
                if (selectedValue == null)
                    return;
                for (int i = 0; i < itemEvent.CFL_Event.SelectedObjects.Rows.Count; ++i)
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    dataTable.SetValue("ItemCode", itemEvent.Row + i, selectedValue.GetValue("U_ItemCode", i));
                    dataTable.SetValue("ItemName", itemEvent.Row + i, selectedValue.GetValue("U_Description", i));
                    dataTable.SetValue("Revision", itemEvent.Row + i, selectedValue.GetValue("U_Revision", i));

                    var qm = new QueryManager();
                    qm.SimpleTableName = "@DORBEFEN_BOM11";
                    qm.SimpleReultFields = new string[] { "U_RtgCode" };
                    qm.SimpleWhereFields = new string[] { "Code", "U_IsDefault" };
                    string value;
                    using (CTRecordset rs = qm.ExecuteSimpleParameters("", selectedValue.GetValue("Code", i), "Y"))
                        value = rs.Fields.Item("U_RtgCode").Value;
                    dataTable.SetValue("Routing", itemEvent.Row + i, value);

                    dataTable.SetValue("Quantity", itemEvent.Row + i, 1);
                    if (dataTable.Rows.Count <= itemEvent.Row + i + 1)
                        dataTable.Rows.Add(1);
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "RtgCodeCFL")
            {
                // Only the first selected routing is used; unlike the item branches, the grid row
                // is mapped to its data-table row before writing.
                DataTable selectedValue = itemEvent.CFL_Event.SelectedObjects;
                if (selectedValue == null)
                    return;
                DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                int dataTableRowIndex = (itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                dataTable.SetValue("Routing", dataTableRowIndex, selectedValue.GetValue("U_RtgCode", 0));
            }

            // Keeps at least one row after the event row for every list handled here; after an
            // item pick the loop has usually already added it.
            DataTable dataSource = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
            if (dataSource.Rows.Count <= itemEvent.Row + 1)
                dataSource.Rows.Add();
        }

        /// <summary>
        /// Returns the first column of each record for the item and revision, in recordset order;
        /// an empty list means no routing is available.
        /// </summary>
        private List<string> GetAvalibleRouting(string itemcode, string revision)
        {
            using (var rs = TechnologyQueries.GetAvalibleRouting(string.Empty, itemcode, revision))
            {
                List<string> result = new List<string>();
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(rs.Fields.Item(0).Value);
                    rs.MoveNext();
                }
                return result;
            }
        }

        /// <summary>
        /// Receives the revision chosen in the selector opened from "ReviCFL", which was given this
        /// form's UID, and writes it back to the row the selector was opened for.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "DORBEFEN_ADDMORROWS" && evargs.Values != null)
            {
                // A null or empty selection changes nothing.
                if (evargs.Values.Count == 0)
                    return;

                Form callingForm;
                try
                {
                    // Forms.Item throws when the form is no longer open, in which case the result
                    // is dropped silently.
                    callingForm = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    callingForm.Select();
                    // The form is frozen while writing and unfrozen in the finally block, so a
                    // failing write cannot leave it frozen.
                    callingForm.Freeze(true);
                    // The selector allows single selection only, so the first value is the chosen
                    // revision. It is written to the data-table row of the grid row the selector
                    // was opened from.
                    string bomRevision = evargs.Values.First().Value["U_Code"].ToString();
                    int dataTableRowIndex = (callingForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(evargs.Row);
                    callingForm.DataSources.DataTables.Item("Data").SetValue("Revision", dataTableRowIndex, bomRevision);
                }
                finally
                {
                    callingForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Prepares the routing and revision lists before they open, using the item and revision
        /// already entered on the clicked row.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "RtgCodeCFL")
            {
                DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                int dataTableRowIndex = (itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                string itemCode = dataTable.GetValue("ItemCode", dataTableRowIndex);
                string revision = dataTable.GetValue("Revision", dataTableRowIndex);
                List<string> avaliableRouting = GetAvalibleRouting(itemCode, revision);
                // Cancelling the event keeps the routing list from opening when the item and
                // revision have no routing; the conditions below are still built and set.
                if (avaliableRouting.Count == 0)
                    SetBubbleEvent(false);
                var cfl = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID);
                // One OR-joined condition on U_RtgCode per available routing, so the list shows
                // only those codes: routings A and B give U_RtgCode = A OR U_RtgCode = B.
                Conditions conditions = ChooseFromListConditionTools.AddOrConditions(avaliableRouting.ToArray(), "U_RtgCode");
                cfl.SetConditions(conditions);
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "ReviCFL")
            {
                DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                var bomRe = dataTable.GetValue("Revision", itemEvent.Row);
                string query = string.Empty;
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");
                // Lists code and description of the item's "@DORBEFEN_IDT1" entries whose code
                // matches a revision in "@DORBEFEN_OBOM" for the same item, so only revisions that
                // have a BOM are offered; {0} is replaced by the item code.
                string executableQuery = "select \"@DORBEFEN_IDT1\".\"U_Code\", \"@DORBEFEN_IDT1\".\"U_Description\" from \"@DORBEFEN_OBOM\" inner join \"@DORBEFEN_IDT1\" on \"@DORBEFEN_OBOM\".\"U_ItemCode\" = \"@DORBEFEN_IDT1\".\"U_ParentItemCode\" where \"@DORBEFEN_OBOM\".\"U_ItemCode\" = '{0}' and \"@DORBEFEN_OBOM\".\"U_Revision\" = \"@DORBEFEN_IDT1\".\"U_Code\"";
                var itemString = dataTable.GetValue("ItemCode", (itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row));
                // Appending "" turns a null item code into an empty string, and doubling single
                // quotes keeps a code such as O'Neil inside the SQL literal.
                DataSelectorForm.DataTable = string.Format(executableQuery, (itemString + "").Replace("'", "''"));
                // Single selection lets OnDataSelectionAfter take the first returned value as the
                // one chosen.
                DataSelectorForm.MultipleSelection = false;
                DataSelectorForm.InfoMessage = string.Empty;
                DataSelectorForm.FormUid = FormUID;
                DataSelectorForm.GridCaptions = (new string[] {Translation.GetTranslatedMessage("DORBEFEN_IDT_Code")
                ,Translation.GetTranslatedMessage("DORBEFEN_IDT_Description")
                ,Translation.GetTranslatedMessage("DORBEFEN_IDT_Stamanatus")});
                DataSelectorForm.OpenForm("ReviCFL", itemEvent, true);
                // The standard list is cancelled because the data selector replaces it; the chosen
                // value arrives later in OnDataSelectionAfter.
                SetBubbleEvent(false);

            }
        }

        /// <summary>
        /// On "AddRows", validates required dates first; only when all are set are orders built and
        /// added to the parent's schedule model.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("AddRows"))
            {
                bool complete = true;
                int wrongWarehouseRow = -1;
                DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                int count = dataTable.Rows.Count;
                // Stops at count - 1, so the trailing spare row is not checked; the first row
                // whose date is null or equal to either value tested below stops the loop.
                for (int i = 0; i < count - 1; i++)
                {
                    var work = dataTable.GetValue("ReqDate", i);
                    if (work == null || work == DateTime.MinValue || work == new DateTime(1899, 12, 30))
                    {
                        complete = false;
                        wrongWarehouseRow = i;
                        break;
                    }
                }
                if (complete)
                {
                    // The parent form's unique ID was stored under "parentForm" for this form, and
                    // the schedule model under "Model" for the parent form.
                    string parentFormString = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm");
                    Form form = ConnectionHolder.Application.Forms.Item(parentFormString);
                    form.DataSources.DataTables.Item("Data");
                    ScheduleResultModel schedule = FormDataHolder.GetResource(form.UniqueID, "Model");

                    // Maps each distinct (item code, revision) pair to the Code of its
                    // "@DORBEFEN_OBOM" record, querying each pair once; rows missing either value
                    // are skipped.
                    Dictionary<Tuple<string, string>, string> bomTupleDictionary = new Dictionary<Tuple<string, string>, string>();
                    for (int i = 0; i < count; i++)
                    {
                        var itemCode = dataTable.GetValue("ItemCode", i) + "";
                        var revision = dataTable.GetValue("Revision", i) + "";
                        if (!string.IsNullOrEmpty(itemCode) & !string.IsNullOrEmpty(revision))
                        {
                            Tuple<string, string> key = new Tuple<string, string>(itemCode, revision);
                            if (!bomTupleDictionary.ContainsKey(key))
                            {
                                string result = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OBOM", "Code", new string[] { "U_ItemCode", "U_Revision" }, key.Item1, key.Item2);
                                bomTupleDictionary.Add(key, result);
                            }
                        }
                    }

                    ConcurrentDictionary<string, IBillOfMaterial> bomCodeTupleDictionary = new ConcurrentDictionary<string, IBillOfMaterial>();
                    // Loads every distinct BOM code found in one bulk call and keys the results by
                    // Code; TryAdd keeps the first object for a repeated code.
                    foreach (var boms in BulkUdoConverter.GetBulkObjects<string, IBillOfMaterial>("", ObjectTypes.BillOfMaterials, bomTupleDictionary.Values.Distinct().ToList()))
                    {
                        bomCodeTupleDictionary.TryAdd(boms.Code, boms);
                    }

                    // The progress bar is sized to the row count, and the finally block stops and
                    // disposes it even when building an order throws.
                    ProgressBarManager progressBar = new ProgressBarManager(ConnectionHolder.Application, "Saving", count);

                    try
                    {
                    // All rows are visited here, including the trailing one; rows without item
                    // code and revision only advance the progress bar.
                    for (int i = 0; i < count; i++)
                    {
                        progressBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Processing") + (i + 1).ToString() + "/" + count.ToString());

                        API.Documents.ManufacturingOrder.ManufacturingOrder mor = (API.Documents.ManufacturingOrder.ManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                        var itemCode = dataTable.GetValue("ItemCode", i);
                        var itemName = dataTable.GetValue("ItemName", i);
                        var revision = dataTable.GetValue("Revision", i);
                        var reqDate = dataTable.GetValue("ReqDate", i);
                        var quantity = dataTable.GetValue("Quantity", i);
                        var routing = dataTable.GetValue("Routing", i);
                        if (!string.IsNullOrEmpty(itemCode) && !string.IsNullOrEmpty(revision))
                        {
                            // Gives the order the preloaded BOMs so it can use them instead of
                            // loading each one.
                            mor.ReferenceDictionary = bomCodeTupleDictionary;
                            Tuple<string, string> key = new Tuple<string, string>(itemCode, revision);
                            // When no BOM code was found for the pair, the order is given item
                            // and revision directly instead of a BOM code.
                            if (bomTupleDictionary.ContainsKey(key) && !string.IsNullOrEmpty(bomTupleDictionary[key]))
                                mor.U_BOMCode = bomTupleDictionary[key];
                            else
                            {
                                mor.U_ItemCode = itemCode;
                                mor.U_Revision = revision;
                            }

                            // A row with no quantity, or one of zero or less, produces no order
                            // even though a document object was created for it.
                            if (quantity != null && quantity > 0)
                            {
                                mor.U_SchedulingMtd = PF_MORSchedulingMthd.Forward;
                                mor.U_Quantity = quantity;
                                DateTime deliveryDate = DateTime.MinValue;
                                if (reqDate != null && reqDate != DateTime.MinValue)
                                {
                                    deliveryDate = reqDate;
                                    mor.U_RequiredDate = reqDate;
                                    ((API.Documents.ManufacturingOrder.IManufacturingOrder)mor).U_RequiredTime = reqDate;
                                    // Lead time is looked up from the order's item, revision,
                                    // warehouse and required date; DeliveryDateTime is the
                                    // required date plus that lead time.
                                    mor.InternalLeadTime = SchedulingQueries.GetValueOfInternalLeadTime(itemCode: mor.U_ItemCode, revision: mor.U_Revision, warehouse: mor.U_Warehouse, requiredDate: mor.U_RequiredDate);
                                    mor.DeliveryDateTime = mor.U_RequiredDate + mor.InternalLeadTime;
                                }

                                if (!string.IsNullOrEmpty(routing))
                                {
                                    mor.U_RtgCode = routing;
                                }
                                if (!string.IsNullOrEmpty(itemName))
                                    mor.U_Description = itemName;

                                // Zero document entry and number, Create set and Planned status
                                // mark the order as a new, unsaved one.
                                mor.DocEntry = 0;
                                mor.DocNum = 0;
                                mor.Create = true;
                                mor.U_Status = ManufacturingOrderStatus.Planned;
                                // Copies each user-defined field from the data-table column of the
                                // same name. Empty strings, zero Int32 or Double values,
                                // DateTime.MinValue and values of any other type are skipped, so
                                // the order keeps its own value: a column holding 0 as Int32
                                // leaves that field unchanged.
                                foreach (var item in mor.UDFItems.getUDFNames().ToList())
                                {
                                    var sourceValue = dataTable.GetValue(item, i);
                                    if (sourceValue != null)
                                    {
                                        Type sourceValueType = sourceValue.GetType();
                                        var isString = sourceValueType.Name == "String" && !string.IsNullOrEmpty(sourceValue);
                                        var isInt = sourceValueType.Name == "Int32" && sourceValue != 0;
                                        var isDouble = sourceValueType.Name == "Double" && sourceValue != 0;
                                        var isDateTime = sourceValueType.Name == "DateTime" && sourceValue != DateTime.MinValue;
                                        if (!(isString || isInt || isDouble || isDateTime))
                                            continue;
                                        mor.UDFItems.Item(item).Value = sourceValue;
                                    }
                                }

                                // The parent order is added before the child orders returned for
                                // it, so it comes first in the results.
                                schedule.Results.Results.Add(mor);
                                var childMorList = mor.GetMorListForSemiProductInternal(true, false, 1d);
                                schedule.Results.Results.AddRange(childMorList);
                                foreach (var childMor in childMorList)
                                {
                                    // When the row had a required date, each child order takes the
                                    // same required date and time, and its lead time is looked up
                                    // from the child's own item, revision and warehouse.
                                    if (deliveryDate != DateTime.MinValue)
                                    {
                                        var morManual = childMor as API.Documents.ManufacturingOrder.ManufacturingOrder;
                                        morManual.U_RequiredDate = deliveryDate;
                                        ((API.Documents.ManufacturingOrder.IManufacturingOrder)morManual).U_RequiredTime = deliveryDate;
                                        morManual.InternalLeadTime = SchedulingQueries.GetValueOfInternalLeadTime(itemCode: morManual.U_ItemCode, revision: morManual.U_Revision, warehouse: morManual.U_Warehouse, requiredDate: morManual.U_RequiredDate);
                                    }
                                    schedule.UpdateSingleAttachedPropertiesFromAddRows(childMor as API.Documents.ManufacturingOrder.ManufacturingOrder);
                                }
                                schedule.UpdateSingleAttachedPropertiesFromAddRows(mor);
                            }
                        }
                        progressBar.NextPosition();
                    }
                    // The parent form is reloaded only after every row is processed; an exception
                    // skips this and the close, leaving this form open.
                    schedule.LoadToForm(form);
                    itemEvent.CurrentForm.Close();
                    }
                    finally
                    {
                        progressBar.Stop();
                        progressBar.Dispose();
                    }
                }
                else
                {
                    // The warning is shown and no orders are created; focus then moves to the
                    // required-date cell of the first row found without a date.
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PleaseFillRequiredDate"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    if (wrongWarehouseRow != -1)
                    {
                        var grid = itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid;
                        int columnNum = 0;
                        // Finds the position of the "ReqDate" column; if no column has that ID,
                        // focus goes to column 0.
                        for (int i = 0; i < grid.Columns.Count; i++)
                        {
                            if (grid.Columns.Item(i).UniqueID == "ReqDate")
                                columnNum = i;
                        }
                        grid.SetCellFocus(wrongWarehouseRow, columnNum);
                    }
                }
            }
        }


        /// <summary>
        /// Opens a related form for the linked column, using the item and revision of the mapped
        /// data-table row; the finally block cancels every link press on this form, so the default
        /// link action never runs, even for columns not handled here.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "ItemCode" || itemEvent.ColUID == "ItemName")
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var dataTableRowIndex = (itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var itemcode = dataTable.GetValue("ItemCode", dataTableRowIndex);
                    var revision = dataTable.GetValue("Revision", dataTableRowIndex);
                    // Opens the bill of materials for the row's item code and revision.
                    FormOpener.OpenBillOfMaterials(itemcode, revision);
                }
                if (itemEvent.ColUID == "Revision")
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var dataTableRowIndex = (itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var itemcode = dataTable.GetValue("ItemCode", dataTableRowIndex);
                    // Opens the item detail master data form with the detail code found for the
                    // row's item code.
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", API.Tools.ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, itemcode), ObjectTypes.ItemDetails);
                }
                if (itemEvent.ColUID == "Routing")
                {
                    DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    var dataTableRowIndex = (itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    var itemcode = dataTable.GetValue("ItemCode", dataTableRowIndex);
                    var revision = dataTable.GetValue("Revision", dataTableRowIndex);
                    // Opens the bill of materials technology for the row's item code and revision.
                    FormOpener.OpenBillOfMaterialsTechnology(itemcode, revision);
                }
            }
            finally
            {
                SetBubbleEvent(false);
            }

        }

        /// <summary>
        /// Limits this handler to events of the add-rows form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ADDMORROWS";
        }

    }
}
