/*
 * Builds and tears down extra right-click menu entries under menu "1280" for forms of type "139".
 * Before the context menu opens, a document-level create entry is added outside find mode and is
 * enabled only for an open order. In OK mode, on a row of the items matrix, assign and
 * relation-map entries are added, plus a create entry when the row's item has a bill of materials
 * and approval rules allow it. That row's values are cached in SalesOrderForm.Data and its row
 * number in SalesOrderEventHandler.MatrixRows. After the click, the item and revision codes are
 * stored in FormDataHolder and all four entries are removed, so every right-click rebuilds them
 * from the current form state.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;
using CylaLia.ProcessForce.API.Queries.QueryFilters.TechnologyQueryFilters;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Queries.MasterDataQueries;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    partial class SalesOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public SalesOrderContextMenuInitializer()
        {
        }

        /// <summary>
        /// Runs before the context menu is shown and adds entries to the submenus of menu "1280".
        /// The entries added here must stay in step with the removals in OnRightClickAfter, which
        /// deletes them by the same unique IDs.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "139")
                {
                    // The clicked row is stored in RowNo for every right-click on this form type,
                    // before any mode or item check.
                    RowNo = eventInfo.Row;
                    var frm = eventInfo.CurrentForm;
                    var matrix = frm.Items.Item(ItemsMatrixUID).Specific as Matrix;
                    var MenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    // A single MenuCreationParams object is reused for every entry added below, so
                    // each block sets all of its fields again before calling AddEx.
                    var MenuCreationParam = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;

                    // Find mode gets no document-level entry, because there is no loaded order
                    // whose DocEntry could be checked.
                    if (frm.Mode != BoFormMode.fm_FIND_MODE)
                    {
                        var currentData = frm.DataSources;
                        var dBDataSources = currentData.DBDataSources;
                        var ordr = dBDataSources.Item("ORDR");
                        int ordrDocEntry = 0;
                        // If DocEntry is blank or not numeric, TryParse leaves 0 and the status
                        // check runs for DocEntry 0.
                        int.TryParse(ordr.GetValue("DocEntry", 0).Trim(), out ordrDocEntry);

                        try
                        {
                            MenuCreationParam.UniqueID = SalesOrderContextMenuInitializer.CreateManufacturingOrderForDocument;
                            // Position is the current submenu count plus one, which appends the
                            // entry at the end: with 5 existing entries it goes to position 6.
                            MenuCreationParam.Position = MenuItem.SubMenus.Count + 1;
                            MenuCreationParam.Type = BoMenuType.mt_STRING;
                            MenuCreationParam.String = Translation.GetTranslatedMessage("DORBEFEN_SalesOrder_CreateManufacturingOrderDocumentsMenuDescription");
                            // The entry is always added, but it is greyed out unless the order's
                            // DocStatus is "O".
                            MenuCreationParam.Enabled = IsCorrectStatusOfSalesOrder(ordrDocEntry);
                            MenuItem.SubMenus.AddEx(MenuCreationParam);
                            
                        }
                        finally
                        {
                            // The finally block releases the data source COM objects even if
                            // adding the menu entry throws.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { ordr,
                                                                                          dBDataSources,
                                                                                          currentData });
                            
                        }
                    }

                    // Row-level entries need a saved, unchanged form (OK mode), a click on the
                    // items matrix, and at least one matrix row.
                    if (frm.Mode == BoFormMode.fm_OK_MODE && eventInfo.ItemUID == ItemsMatrixUID && matrix.RowCount > 0)
                    {
                        try
                        {
                            if (eventInfo.Row >= 1)
                            {
                                var rdr1 = frm.DataSources.DBDataSources.Item("RDR1");
                                // The clicked matrix row is mapped to a row index that is then
                                // used for every RDR1 GetValue call below.
                                var row = MatrixAndGridTool.GetOriginalDbatasourceRowNr(matrix, eventInfo.Row);

                                MenuCreationParam.UniqueID = AssignToManufacturingOrderMenuUid;
                                MenuCreationParam.Position = MenuItem.SubMenus.Count + 1;
                                MenuCreationParam.Type = BoMenuType.mt_STRING;
                                MenuCreationParam.String = Translation.GetTranslatedMessage("DORBEFEN_SalesOrderAssignToMorTitle");
                                MenuCreationParam.Enabled = true;
                                MenuItem.SubMenus.AddEx(MenuCreationParam);

                                MenuCreationParam.UniqueID = ShowMRPRelationMap;
                                MenuCreationParam.Position = MenuItem.SubMenus.Count + 1;
                                MenuCreationParam.Type = BoMenuType.mt_STRING;
                                MenuCreationParam.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                                MenuCreationParam.Enabled = true;
                                MenuItem.SubMenus.AddEx(MenuCreationParam);

                                var ordr = frm.DataSources.DBDataSources.Item("ORDR");

                                // The value of OADP column U_AprRDRMO is compared with "Y"
                                // ignoring case; only that value turns on the confirmation check
                                // below.
                                var onlyReleasedIsApproved = QueryManager.ExecuteSimpleQuery<string>("", "OADP", "U_AprRDRMO").Equals("Y", StringComparison.CurrentCultureIgnoreCase);
                                bool documentApprovalIsApplicableForCurrentUser = true;

                                // When that setting is on and the order's Confirmed field is "N",
                                // the create entry and the row-data caching are skipped. The
                                // assign and relation-map entries were already added.
                                if (frm.Mode == BoFormMode.fm_OK_MODE & onlyReleasedIsApproved && ordr.GetValue("Confirmed", 0).Trim() == "N")
                                {
                                    documentApprovalIsApplicableForCurrentUser = false;
                                }

                                var itemCode = rdr1.GetValue("ItemCode", row).TrimEnd();

                                // All three conditions must hold: a non-empty item code, a bill of
                                // materials for the item, and approval allowing it.
                                // CheckBomDefinition throws rather than returning false when its
                                // query returns no rows.
                                if (!string.IsNullOrEmpty(itemCode) && CheckBomDefinition(itemCode) && documentApprovalIsApplicableForCurrentUser)
                                {
                                    var docNum = Convert.ToInt32(ordr.GetValue("DocNum", 0).Trim());
                                    // InvQty is parsed with the invariant culture, so a value like
                                    // "12.5" reads the same on any client locale.
                                    var quantity = Convert.ToDouble(rdr1.GetValue("InvQty", row), System.Globalization.CultureInfo.InvariantCulture);
                                    var warehouse = rdr1.GetValue("WhsCode", row).TrimEnd();
                                    var revision = rdr1.GetValue("U_Revision", row).TrimEnd();
                                    // ShipDate must be exactly eight digits in yyyyMMdd form; a
                                    // blank date throws here and is rewrapped by the catch below.
                                    var deliveryDate = DateTime.ParseExact(rdr1.GetValue("ShipDate", row).Trim(), "yyyyMMdd", null);
                                    var docEntry = Convert.ToInt32(rdr1.GetValue("DocEntry", row).Trim());
                                    var lineNum = Convert.ToInt32(rdr1.GetValue("LineNum", row).Trim());
                                    var project = rdr1.GetValue("Project", row).Trim();
                                    var costingCode = rdr1.GetValue("OcrCode", row).Trim();
                                    var shipDate = rdr1.GetValue("ShipDate", row).Trim();
                                    var shipTime = rdr1.GetValue("U_DelTime", row).Trim();
                                    var docDate = rdr1.GetValue("U_RecDate", row).Trim();
                                    var docTime = rdr1.GetValue("U_RecTime", row).Trim();

                                    // Each date string is combined with its separate time field
                                    // into one DateTime. The ship and receipt pairs come from
                                    // different RDR1 columns.
                                    DateTime shipDateTime = DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(shipDate, shipTime);
                                    DateTime docDateTime = DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(docDate, docTime);

                                    var docDueDate = frm.Items.Item("4").Specific as EditText;


                                    // The lead time is looked up from the value of form item "4",
                                    // the row's item, revision and warehouse, and the combined
                                    // ship date and time.
                                    var manufactoringTime = API.Queries.Query.SchedulingQueries.GetValueOfInternalLeadTime("", "", docDueDate.Value, itemCode, revision, warehouse, shipDateTime, false, true);
                                    MenuCreationParam.UniqueID = SalesOrderContextMenuInitializer.CreateManufacturingOrderMenuUniqueId;
                                    MenuCreationParam.Position = MenuItem.SubMenus.Count + 1;
                                    MenuCreationParam.Type = BoMenuType.mt_STRING;
                                    MenuCreationParam.String = Translation.GetTranslatedMessage("DORBEFEN_SalesOrder_CreateManufacturingOrderMenuDescription");
                                    MenuCreationParam.Enabled = true;
                                    MenuItem.SubMenus.AddEx(MenuCreationParam);

                                    // This static field is only overwritten on this path. When the
                                    // create entry is not added, a previous row's data stays in
                                    // it.
                                    SalesOrderForm.Data = new RowData(itemCode, quantity, warehouse, revision, deliveryDate, docEntry, lineNum, docNum, project, costingCode, shipDateTime, docDateTime, manufactoringTime);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            throw new Exception(exception.Message, exception);
                        }
                        finally
                        {
                            // The clicked row is recorded per form UID, inserting or overwriting.
                            // The finally block means it is saved even when reading the row's
                            // values failed.
                            if(!SalesOrderEventHandler.MatrixRows.ContainsKey(eventInfo.FormUID))
                            {
                                SalesOrderEventHandler.MatrixRows.Add(eventInfo.FormUID, eventInfo.Row);
                            }
                            else
                            {
                                SalesOrderEventHandler.MatrixRows[eventInfo.FormUID] = eventInfo.Row;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only when the order's DocStatus is "O" in any letter case; a null result or
        /// any other status gives false.
        /// </summary>
        private bool IsCorrectStatusOfSalesOrder(int docEntry)
        {
            var salesOrderStatus = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "ORDR", "DocStatus", "DocEntry", docEntry);
            return (salesOrderStatus == null || !salesOrderStatus.Equals("O", StringComparison.InvariantCultureIgnoreCase)) ? false : true; 
        }

        /// <summary>
        /// Runs after the context menu interaction and undoes what OnRightClickBefore added, so
        /// entries do not pile up across clicks.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "139")
                {
                    var frm = eventInfo.CurrentForm;
                    if (eventInfo.ItemUID.Equals(ItemsMatrixUID) && eventInfo.Row > 0)
                    {
                        var matrix = frm.Items.Item(ItemsMatrixUID).Specific as Matrix;

                        // This guards against a row number beyond the matrix: with 2 rows, a click
                        // reported on row 3 stores nothing.
                        if(matrix.RowCount>=eventInfo.Row)
                        {
                            // The codes are read from the visible matrix cells of column "1" and
                            // U_Revision, not from the RDR1 data source used in the before-event.
                            var itemCode = (matrix.Columns.Item("1").Cells.Item(eventInfo.Row).Specific as EditText).Value;
                            var revisionCode = (matrix.Columns.Item("U_Revision").Cells.Item(eventInfo.Row).Specific as EditText).Value;
                            // These values overwrite the previous ones under resource key "139",
                            // so only the last right-clicked row is kept.
                            FormDataHolder.SetResource("139", "itemCode", itemCode);
                            FormDataHolder.SetResource("139", "revisionCode", revisionCode);
                        }
                    }

                    var MenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    try
                    {
                        // Each removal is guarded by Exists because any entry may not have been
                        // added, for example in find mode or when the item has no bill of
                        // materials.
                        if (MenuItem.SubMenus.Exists(SalesOrderContextMenuInitializer.AssignToManufacturingOrderMenuUid))
                        {
                            MenuItem.SubMenus.RemoveEx(SalesOrderContextMenuInitializer.AssignToManufacturingOrderMenuUid);
                        }
                        if (MenuItem.SubMenus.Exists(SalesOrderContextMenuInitializer.CreateManufacturingOrderMenuUniqueId))
                        {
                            MenuItem.SubMenus.RemoveEx(SalesOrderContextMenuInitializer.CreateManufacturingOrderMenuUniqueId);
                        }
                        if (MenuItem.SubMenus.Exists(SalesOrderContextMenuInitializer.CreateManufacturingOrderForDocument))
                        {
                            MenuItem.SubMenus.RemoveEx(SalesOrderContextMenuInitializer.CreateManufacturingOrderForDocument);
                        }
                        if (MenuItem.SubMenus.Exists(SalesOrderContextMenuInitializer.ShowMRPRelationMap))
                        {
                            MenuItem.SubMenus.RemoveEx(SalesOrderContextMenuInitializer.ShowMRPRelationMap);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The check returns false when the query's first field is 0 and true for any other value.
        /// An empty record set is treated as an error rather than as false.
        /// </summary>
        private bool CheckBomDefinition(string itemCode)
        {
            var q = new BaseTechnologyQueries();
            var bomHeaderRecordSet = q.IsItemUsedInBillOfMaterialsHeader("", itemCode);
            try
            {
                if (bomHeaderRecordSet.RecordCount == 0)
                {
                    // This exception is caught just below and rethrown with the "Bill of materials
                    // validation failure" prefix.
                    throw new Exception($"Bill of materials count checking failure.");
                }

                if (bomHeaderRecordSet.Fields.Item(0).Value == 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception($"Bill of materials validation failure: {ex.Message}", ex);
            }
            finally
            {
                // The record set is cleaned on every exit path, including both thrown exceptions.
                bomHeaderRecordSet.CleanMemory();
            }
        }
    }
}
