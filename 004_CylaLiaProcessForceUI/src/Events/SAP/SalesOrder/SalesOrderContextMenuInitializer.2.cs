/*
 * Adds and removes context-menu entries under menu "1280" when the user right-clicks in form type
 * "139". OnRightClickBefore builds the entries before the menu opens: entry "1293" when the click
 * is on "asgMorMtx", a document-level create entry outside find mode, and row-level assign and
 * create entries when an items-matrix row is clicked in OK mode. When it adds the row-level create
 * entry, it also stores that line's values in SalesOrderForm.Data. It records the clicked row per
 * form in SalesOrderEventHandler.MatrixRows. OnRightClickAfter saves the clicked row's item and
 * revision in FormDataHolder and removes the entries the first method added, except "1293".
 */
using System;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries.SchedulingQueries;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [CylaLia.Core.UI.Attributes.EnableEvent("139")]
    partial class SalesOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public SalesOrderContextMenuInitializer()
        { 
        }

        /// <summary>
        /// Every entry added here reuses one creationPackage object, changing UniqueID and String
        /// before each AddEx. Position is always SubMenus.Count + 1, so each new entry goes after
        /// the ones already present.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

            if (formTypeEx == "139")
            {
                // Any existing "1293" is removed first, so the following Exists check normally
                // passes and the entry is recreated at the end with the current translated
                // caption.
                if (eventInfo.ItemUID == "asgMorMtx")
                {
                    MenuItem MenuItemAssignedPP = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");

                    if (MenuItemAssignedPP.SubMenus.Exists("1293"))
                    {
                        MenuItemAssignedPP.SubMenus.RemoveEx("1293");
                    }

                    if (!MenuItemAssignedPP.SubMenus.Exists("1293"))
                    {
                        MenuCreationParams SettingsMenuCreationParams = CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                        SettingsMenuCreationParams.UniqueID = "1293";
                        SettingsMenuCreationParams.Position = MenuItemAssignedPP.SubMenus.Count + 1;
                        SettingsMenuCreationParams.Type = BoMenuType.mt_STRING;
                        SettingsMenuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_SalesOrd_Assigned_DeleteRow");
                        SettingsMenuCreationParams.Enabled = true;
                        MenuItemAssignedPP.SubMenus.AddEx(SettingsMenuCreationParams);
                    }
                }

                // RowNo is set from the event on every right-click in this form type, whichever
                // item was clicked.
                RowNo = eventInfo.Row;
                var matrix = eventInfo.CurrentForm;
                var itemsMatrix = matrix.Items.Item(ItemsMatrixUID).Specific as SAPbouiCOM.Matrix;
                MenuItem MenuItemPP = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                MenuCreationParams creationPackage = CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;

                // Outside find mode the header DocEntry is read from ORDR. If it is not a number,
                // TryParse leaves 0 and the status query still runs with 0.
                if (matrix.Mode != BoFormMode.fm_FIND_MODE)
                {
                    var dataSources = matrix.DataSources;
                    var dBDataSources = dataSources.DBDataSources;
                    var dbSourceOrderMatrix = dBDataSources.Item("ORDR");
                    int actDocEntry = 0;
                    int.TryParse(dbSourceOrderMatrix.GetValue("DocEntry", 0).Trim(), out actDocEntry);
                    try
                    {
                        creationPackage.UniqueID = CreateManufacturingOrderForDocument;
                        creationPackage.Position = MenuItemPP.SubMenus.Count + 1;
                        creationPackage.Type = BoMenuType.mt_STRING;
                        creationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_SalesOrder_CreateManufacturingOrderDocumentsMenuDescription");
                        // The entry is always added but is enabled only when
                        // IsCorrectStatusOfSalesOrder returns true for the parsed DocEntry.
                        creationPackage.Enabled = IsCorrectStatusOfSalesOrder(actDocEntry);
                        MenuItemPP.SubMenus.AddEx(creationPackage);
                    }
                    finally
                    {
                        // The data-source COM objects are released even when building or adding
                        // the entry throws.
                        Memory.ReleaseComObject(dbSourceOrderMatrix, dBDataSources, dataSources);
                    }
                }
                // Row-level entries need OK mode, a click on the items matrix, and at least one
                // row in it. The MatrixRows update in the finally block happens only inside this
                // branch.
                if (matrix.Mode == BoFormMode.fm_OK_MODE && eventInfo.ItemUID == ItemsMatrixUID && itemsMatrix.RowCount > 0)
                {
                    try
                    {
                        if (eventInfo.Row >= 1)
                        {
                            var itemFromMatrixMatrix = matrix.DataSources.DBDataSources.Item("RDR1");
                            // The clicked row number is turned into a row index of the RDR1 data
                            // source by the tool. Every line value below is read with localRow,
                            // not with eventInfo.Row.
                            int localRow = CylaLia.Core.UI.Tools.MatrixAndGridTool.GetOriginalDbatasourceRowNr(itemsMatrix, eventInfo.Row);

                            creationPackage.UniqueID = AssignToManufacturingOrderMenuUid;
                            creationPackage.Position = MenuItemPP.SubMenus.Count + 1;
                            creationPackage.Type = BoMenuType.mt_STRING;
                            creationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_SalesOrderAssignToMorTitle");
                            creationPackage.Enabled = true;
                            MenuItemPP.SubMenus.AddEx(creationPackage);

                            var dbSource = matrix.DataSources.DBDataSources.Item("ORDR");
                            // When OADP.U_AprRDRMO equals "Y" (case-insensitive), an order whose
                            // Confirmed value is "N" blocks the create entry. The assign entry is
                            // already added by then.
                            var valueIsAssignedCorrectly = QueryManager.ExecuteSimpleQuery<string>("", "OADP", "U_AprRDRMO").Equals("Y", StringComparison.CurrentCultureIgnoreCase);
                            bool canCreateMorDoc = true;

                            if (matrix.Mode == BoFormMode.fm_OK_MODE & valueIsAssignedCorrectly && dbSource.GetValue("Confirmed", 0).Trim() == "N")
                            {
                                canCreateMorDoc = false;
                            }

                            string act_ItemCode = itemFromMatrixMatrix.GetValue("ItemCode", localRow).TrimEnd(new char[0]);

                            // The outer & does not short-circuit, so CheckBomDefinition still runs
                            // for a non-empty item code even when canCreateMorDoc is false. An
                            // empty item code skips the query.
                            if ((!string.IsNullOrEmpty(act_ItemCode) && CheckBomDefinition(act_ItemCode) == true) & canCreateMorDoc == true)
                            {
                                int actSONum = Convert.ToInt32((dbSource.GetValue("DocNum", 0).Trim()));
                                // act_Price receives the line's InvQty, parsed with the invariant
                                // culture, so "2.5" becomes 2.5 whatever the user's locale.
                                double act_Price = Convert.ToDouble(itemFromMatrixMatrix.GetValue("InvQty", localRow), CultureInfo.InvariantCulture);
                                string act_WhsCode = itemFromMatrixMatrix.GetValue("WhsCode", localRow).TrimEnd(new char[0]);
                                string act_Rev = itemFromMatrixMatrix.GetValue("U_Revision", localRow).TrimEnd(new char[0]);
                                // ShipDate must be exactly in yyyyMMdd form. Otherwise ParseExact
                                // throws, and the catch below rewraps the error before the menu
                                // finishes building.
                                DateTime act_shipDate = DateTime.ParseExact(itemFromMatrixMatrix.GetValue("ShipDate", localRow).Trim(), "yyyyMMdd", null);
                                int actLineDocEntry = Convert.ToInt32(itemFromMatrixMatrix.GetValue("DocEntry", localRow).Trim());
                                int actLineNum = Convert.ToInt32(itemFromMatrixMatrix.GetValue("LineNum", localRow).Trim());
                                string actProject = itemFromMatrixMatrix.GetValue("Project", localRow).Trim();
                                string actOcrCode = itemFromMatrixMatrix.GetValue("OcrCode", localRow).Trim();

                                string actShipDate = itemFromMatrixMatrix.GetValue("ShipDate", localRow).Trim();
                                string actDelTime = itemFromMatrixMatrix.GetValue("U_DelTime", localRow).Trim();
                                string actRecDate = itemFromMatrixMatrix.GetValue("U_RecDate", localRow).Trim();
                                string actRecTime = itemFromMatrixMatrix.GetValue("U_RecTime", localRow).Trim();

                                // The start comes from ShipDate with U_DelTime, and the stop from
                                // U_RecDate with U_RecTime.
                                var actDateTimeStart = DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(actShipDate, actDelTime);
                                var actDateTimeStop = DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(actRecDate, actRecTime);

                                SAPbouiCOM.EditText actWhsField = matrix.Items.Item("4").Specific as SAPbouiCOM.EditText;

                                // The lead time is looked up from the text of form field "4"
                                // together with the line's item, revision, warehouse and computed
                                // start.
                                TimeSpan actTimeSpan = Query.SchedulingQueries.GetValueOfInternalLeadTime("", "", actWhsField.Value, act_ItemCode, act_Rev, act_WhsCode, actDateTimeStart, false);


                                creationPackage.UniqueID = CreateManufacturingOrderMenuUniqueId;
                                creationPackage.Position = MenuItemPP.SubMenus.Count + 1;
                                creationPackage.Type = BoMenuType.mt_STRING;
                                creationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_SalesOrder_CreateManufacturingOrderMenuDescription");
                                creationPackage.Enabled = true;
                                MenuItemPP.SubMenus.AddEx(creationPackage);

                                // SalesOrderForm.Data is replaced only when the create entry is
                                // added. On other clicks it keeps its previous value.
                                SalesOrderForm.Data = new RowData(act_ItemCode, act_Price, act_WhsCode, act_Rev, act_shipDate, actLineDocEntry, actLineNum, actSONum, actProject, actOcrCode, actDateTimeStart, actDateTimeStop, actTimeSpan);

                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is rethrown with the same message, and the original is kept as
                        // the inner exception.
                        throw new Exception(ex.Message, ex);
                    }
                    finally
                    {
                        // The clicked row is stored per form UID, adding a new key or overwriting
                        // the old value, even if building the menu threw.
                        if (!SalesOrderEventHandler.MatrixRows.ContainsKey(eventInfo.FormUID))
                            SalesOrderEventHandler.MatrixRows.Add(eventInfo.FormUID, eventInfo.Row);
                        else SalesOrderEventHandler.MatrixRows[eventInfo.FormUID] = eventInfo.Row;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the DocStatus lookup for docEntry yields "O", ignoring case. A
        /// null result gives false.
        /// </summary>
        private bool IsCorrectStatusOfSalesOrder(int docEntry)
        {
            var queryResult = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "ORDR","DocStatus", "DocEntry", docEntry);
            return queryResult != null && queryResult.Equals("O", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Runs after the menu is handled. It first records the clicked row's item and revision,
        /// then removes any of the three entries that OnRightClickBefore may have added.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

            if (formTypeEx == "139")
            {
                var matrix = eventInfo.CurrentForm;
                // Only clicks on the items matrix at a row above 0 are recorded. A click elsewhere
                // leaves the stored values in FormDataHolder unchanged.
                if ((eventInfo.ItemUID.Equals(ItemsMatrixUID) & eventInfo.Row > 0) == true)
                {
                    SAPbouiCOM.Matrix actMatrix = matrix.Items.Item(ItemsMatrixUID).Specific as SAPbouiCOM.Matrix;
                    // If the clicked row is beyond the current row count, no item or revision is
                    // stored.
                    if (actMatrix.RowCount >= eventInfo.Row)
                    {
                        // Unlike OnRightClickBefore, these values come from the displayed cells at
                        // eventInfo.Row, read from column "1" and column U_Revision, not from the
                        // RDR1 data source.
                        string act_ItemCode = (actMatrix.Columns.Item("1").Cells.Item(eventInfo.Row).Specific as EditText).Value;
                        string act_RevisionCode = (actMatrix.Columns.Item("U_Revision").Cells.Item(eventInfo.Row).Specific as EditText).Value;

                        // Both values are stored under key "139", so each right-click on a valid
                        // row overwrites the previous item and revision.
                        FormDataHolder.SetResource("139", "itemCode", act_ItemCode);
                        FormDataHolder.SetResource("139", "revisionCode", act_RevisionCode);
                    }
                }
               
                var MenuItemPP = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    // Each removal is guarded by Exists, because OnRightClickBefore adds these
                    // entries only under certain modes and rows.
                    if (MenuItemPP.SubMenus.Exists(AssignToManufacturingOrderMenuUid))
                    {
                        MenuItemPP.SubMenus.RemoveEx(AssignToManufacturingOrderMenuUid);
                    }
                    if (MenuItemPP.SubMenus.Exists(CreateManufacturingOrderMenuUniqueId))
                    {
                        MenuItemPP.SubMenus.RemoveEx(CreateManufacturingOrderMenuUniqueId);
                    }
                    if (MenuItemPP.SubMenus.Exists(CreateManufacturingOrderForDocument))
                    {
                        MenuItemPP.SubMenus.RemoveEx(CreateManufacturingOrderForDocument);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }

        }

        /// <summary>
        /// Returns false when the first field of the query's first row is 0, and true for any other
        /// value.
        /// </summary>
        private bool CheckBomDefinition(string itemCode)
        {
            BaseTechnologyQueries query = new BaseTechnologyQueries();

            CTRecordset recordset = query.IsItemUsedInBillOfMaterialsHeader(string.Empty, itemCode);
            try
            {
                // An empty recordset counts as an error, not as false.
                if (recordset.RecordCount == 0)
                {
                    // This exception also passes through the catch below, so the caller sees "Bill
                    // of materials validation failure: Bill of materials count checking failure."
                    throw new Exception("Bill of materials count checking failure.");
                }

                if (recordset.Fields.Item(0).Value == 0)
                    return false;
                
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Bill of materials validation failure: {0}",ex.Message),ex);
            }
            finally
            {
                // The recordset is cleaned up on every path: return, thrown error or rewrapped
                // error.
                recordset.CleanMemory();
            }

        }
    }
}
