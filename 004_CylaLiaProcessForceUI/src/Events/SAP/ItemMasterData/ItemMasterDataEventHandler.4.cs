/*
 * Handles SAP Business One events for form type "150", the item master data form, and keeps
 * per-form state in static dictionaries on ItemMasterDataForm, keyed by form UID. Before the form
 * loads, the handler adds a costing folder or shows the dimension columns, merges extra controls
 * from an XML definition, and lays them out; on resize the same layout is applied again. Validate
 * and combo events store changed cost and planning values in ItemCostStatus and
 * ItemPlaningDataStatus for other code to read. Clicks and choose-from-list picks open related
 * preferred-vendor, bill-of-materials and item-costing records, or copy picked codes into the
 * form. Nearly every COM object taken from the UI API is released in a finally block or a
 * ScopeGuard once it has been used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;
using SAPbouiCOM;
using BoFormItemTypes = SAPbouiCOM.BoFormItemTypes;
using BoMessageTime = SAPbouiCOM.BoMessageTime;
using BoResizeType = SAPbouiCOM.BoResizeType;
using Column = SAPbouiCOM.Column;
using DataTable = SAPbouiCOM.DataTable;
using EditText = SAPbouiCOM.EditText;
using Form = SAPbouiCOM.Form;
using Item = SAPbouiCOM.Item;
using Matrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    /// <summary>
    /// The "150" passed to EnableEvent is the same form type that HandleEvent tests, so only item
    /// master data forms reach these overrides.
    /// </summary>
    [EnableEvent("150")]
    internal class ItemMasterDataEventHandler : ApplicationItemEvent
    {
        public ItemMasterDataEventHandler()
        {
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when item "29" is clicked and the duplicate check on item vendors returns
            // true. Every path inside this branch ends in the outer finally, which cancels the
            // default click.
            if (itemEvent.ItemUID == "29" && OrderRecommendationDataTransferer.CheckDuplicateForItemVendor(""))
            {
                var form = itemEvent.CurrentForm;
                IPreferredVendors preferredVendors;
                try
                {
                    // Find mode has no real item loaded, so nothing is opened. The finally below
                    // still stops the click from bubbling.
                    if (form.Mode == BoFormMode.fm_FIND_MODE)
                        return;

                    var dataSource = form.DataSources;
                    var dbDataSources = dataSource.DBDataSources;
                    var dataSourceOitm = dbDataSources.Item("OITM");
                    try
                    {
                        // Header fields of OITM are read from row 0, because the form shows a
                        // single item. An item with no code yet ends the handler here.
                        var itemCode = dataSourceOitm.GetValue("ItemCode", 0).Trim();
                        if (string.IsNullOrEmpty(itemCode))
                            return;

                        // An empty code means no preferred-vendors record exists for this item
                        // yet, so one is built from the vendors in ITM2. Otherwise the existing
                        // record is opened.
                        var code = GetPreferredVendorsCode("", itemCode);

                        if (string.IsNullOrEmpty(code))
                        {
                            preferredVendors =
                                (IPreferredVendors)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",
                                    ObjectTypes.PreferredVendors);

                            preferredVendors.U_ItemCode = itemCode;

                            // Holds the vendor codes from ITM2 in query order. The loops below add
                            // one child row per entry, and an empty list gives a record with no
                            // rows.
                            var preferredVendorsInfo = GetPreferredVendors("", itemCode);
                            // The item's own vendor (CardCode) decides which row is flagged as
                            // default in the two loops below.
                            var itemPrimaryVendor = dataSourceOitm.GetValue("CardCode", 0).Trim();

                            var currentBusinessDate = ConnectionHolder.GetCompanyDate("");
                            // Each new row is valid from the company's business date to December
                            // 31 of that same year.
                            var defaultEndDate = new DateTime(currentBusinessDate.Year, 12, 31);

                            // With no primary vendor on the item, the first ITM2 vendor becomes
                            // the default. For vendors [A, B], A gets Yes and B gets No.
                            if (string.IsNullOrEmpty(itemPrimaryVendor))
                                for (var i = 0; i < preferredVendorsInfo.Count; i++)
                                {
                                    ((CylaLia.ProcessForce.API.Core.IUDOChildBean)preferredVendors.Rows)
                                        .SetCurrentLine(((CylaLia.ProcessForce.API.Core.IUDOChildBean)preferredVendors.Rows)
                                            .Count - 1);
                                    // Each pass moves to the last child line (index Count-1),
                                    // fills it, and then calls Add on the rows. This writes the
                                    // vendors one line at a time.
                                    preferredVendors.Rows.U_ItemCode = itemCode;
                                    preferredVendors.Rows.U_VendorCode = preferredVendorsInfo[i];
                                    preferredVendors.Rows.U_IsDefault = i == 0 ? Enumerators.YesNoType.Yes : Enumerators.YesNoType.No;
                                    preferredVendors.Rows.U_Percentage = 0.0;
                                    preferredVendors.Rows.U_StartDate = currentBusinessDate;
                                    preferredVendors.Rows.U_EndDate = defaultEndDate;

                                    ((CylaLia.ProcessForce.API.Core.IUDOChildBean)preferredVendors.Rows).Add();
                                }
                            else
                                for (var i = 0; i < preferredVendorsInfo.Count; i++)
                                {
                                    ((CylaLia.ProcessForce.API.Core.IUDOChildBean)preferredVendors.Rows)
                                        .SetCurrentLine(((CylaLia.ProcessForce.API.Core.IUDOChildBean)preferredVendors.Rows)
                                            .Count - 1);
                                    // With a primary vendor set, only the ITM2 entry equal to
                                    // CardCode is marked default. For [A, B] and CardCode B, A
                                    // gets No and B gets Yes. If none match, no row is default.
                                    preferredVendors.Rows.U_ItemCode = itemCode;
                                    preferredVendors.Rows.U_VendorCode = preferredVendorsInfo[i];
                                    preferredVendors.Rows.U_IsDefault =
                                        preferredVendorsInfo[i] == itemPrimaryVendor ? Enumerators.YesNoType.Yes : Enumerators.YesNoType.No;
                                    preferredVendors.Rows.U_Percentage = 0.0;
                                    preferredVendors.Rows.U_StartDate = currentBusinessDate;
                                    preferredVendors.Rows.U_EndDate = defaultEndDate;

                                    ((CylaLia.ProcessForce.API.Core.IUDOChildBean)preferredVendors.Rows).Add();
                                }

                            // A nonzero return from Add means the record was not saved. The error
                            // is shown and no form is opened, but the click is still cancelled in
                            // the finally.
                            if (preferredVendors.Add() != 0)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_PreferredVendors_EntryCouldNotBeAdded");
                                return;
                            }

                            // Opens the record that was just saved, using the Code it received
                            // when Add succeeded.
                            var newForm =
                                FormOpener.OpenMasterDataForm("PreferredVendors", preferredVendors.Code,
                                    ObjectTypes.PreferredVendors, false);

                            // Records the item master form's UID in the new form's ParentForm user
                            // data source, so the opened form knows which form started it.
                            SetParentForm(form.UniqueID, newForm);

                            // A fresh bean reads the opened form's data and writes it straight
                            // back to the same form. The existing-record branch below does the
                            // same round trip.
                            var preferredVendorsFromForm =
                                (IPreferredVendors)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",
                                    ObjectTypes.PreferredVendors);

                            (preferredVendorsFromForm as UIUDOBean).LoadFromForm(newForm);
                            (preferredVendorsFromForm as UIUDOBean).LoadToForm(newForm);
                        }
                        else
                        {
                            // An existing record is opened by the Code found in @DORBEFEN_OPVR,
                            // with no changes to its rows.
                            var newForm = FormOpener.OpenMasterDataForm("PreferredVendors",
                                code, ObjectTypes.PreferredVendors, false);

                            SetParentForm(form.UniqueID, newForm);

                            var preferredVendors2 =
                                (IPreferredVendors)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",
                                    ObjectTypes.PreferredVendors);

                            (preferredVendors2 as UIUDOBean).LoadFromForm(newForm);
                            (preferredVendors2 as UIUDOBean).LoadToForm(newForm);
                        }
                    }
                    finally
                    {
                        // Data source objects are released from the innermost to the outermost,
                        // after both branches have finished with them.
                        Memory.ReleaseComObject(dataSourceOitm);
                        Memory.ReleaseComObject(dbDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }

                    return;
                }
                finally
                {
                    // Cancels the system's own handling of the click on "29" for every outcome,
                    // including find mode, an empty item code and a failed Add.
                    SetBubbleEvent(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Pressing the costing folder switches the form to pane 10001, the pane that
            // AddCostingFolder gives this folder.
            if ( itemEvent.ItemUID == "CostTab")
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var costingFolder = items.Item("CostTab");
                var specific = costingFolder.Specific as Folder;
                try
                {
                    // Freezing stops the form from redrawing while the pane changes. The finally
                    // unfreezes it even if setting PaneLevel throws.
                    form.Freeze(true);
                    form.PaneLevel = 10001;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(costingFolder);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        private bool BillOfMaterialsContainsItemCode(string itemCodeValue, out string bomCode)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_BOM1";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_ItemCode");

            using (var bomResultSet = queryManager.ExecuteSimpleParameters("", new object[] { itemCodeValue }))
            {
                if (bomResultSet.RecordCount == 0)
                {
                    bomCode = "";
                    return false;
                }

                bomCode = bomResultSet.Fields.Item("Code").Value;
                return true;
            }
        }

        /// <summary>
        /// Returns true when the item-details query finds at least one manufacturing order that
        /// uses the item.
        /// </summary>
        private bool ManufacturingOrderContainsItemCode(string itemCodeValue)
        {
            var itemDetailsQueries = new ItemDetailsBaseQuerties();
            var manufacturingOrders = itemDetailsQueries.GetListOfManufacturingOrderWhereItemIsUsed("", itemCodeValue);

            return manufacturingOrders.RecordCount > 0;
        }

        /// <summary>
        /// Before the bill-of-materials picker opens, its list is limited to records for the
        /// current item.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "bomTbx")
            {
                try
                {
                    // The item code is looked up in ItemMasterDataForm.ItemCodes by
                    // ItemMasterDataContextMenuInitializer.FormUid, not by this event's FormUID. A
                    // missing key, or an empty code rejected by SetBomCflConditions, ends in the
                    // catch below.
                    var conditions = SetBomCflConditions(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]);
                    itemEvent.CurrentForm.ChooseFromLists
                        .Item("CFL_BillOfMaterials").SetConditions(conditions);
                }
                catch (Exception ex)
                {
                    // Any failure is shown as a translated status bar error that includes the
                    // exception text. The picker event itself is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_BillOfMaterialsCouldNotBeDisplayedException",
                        new object[] { ex.Message });
                }
            }
        }

        /// <summary>
        /// Only edits that changed the field are recorded. Each case writes into a per-form status
        /// object that stays in the static dictionaries after the event ends.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.ItemChanged)
                return;
            switch (itemEvent.ItemUID)
            {
                // A change to field "64" rebuilds the cost status from scratch. Every warehouse in
                // OITW gets the item's AvgPrice and is marked changed.
                case "64":
                {
                    var itemCost = GetCost(FormUID);
                    var warehouses = GetWarehouses(FormUID);

                    // Any earlier status for this form is replaced, so warehouse entries from
                    // earlier edits are dropped before the list is rebuilt.
                    if (ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                        ItemMasterDataForm.ItemCostStatus[FormUID] = new ItemCostUpdateStatus();
                    else
                        ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());

                    foreach (var warehouse in warehouses)
                        ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse,
                            itemCost, true));
                    break;
                }
                // When the valuation method becomes "S", the cost status is rebuilt as for "64".
                // Any other method removes the form's cost status completely.
                case "248":
                {
                    if (GetValuationMethod(FormUID) == "S")
                    {
                        var itemCost = GetCost(FormUID);
                        var warehouses = GetWarehouses(FormUID);

                        if (ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                            ItemMasterDataForm.ItemCostStatus[FormUID] = new ItemCostUpdateStatus();
                        else
                            ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());

                        foreach (var warehouse in warehouses)
                            ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse,
                                itemCost, true));
                    }
                    else
                    {
                        if (ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                            ItemMasterDataForm.ItemCostStatus.Remove(FormUID);
                    }
                    break;
                }
                // Edits in matrix "28" count only for column "22" while the valuation method is
                // "S". Any other column or method leaves the status unchanged.
                case "28":
                {
                    var colUid = itemEvent.ColUID;
                    if (colUid != "22" || GetValuationMethod(FormUID) != "S")
                        return;
                    var dataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OITW");
                    // Matrix rows start at 1 and data source rows start at 0, so Row 3 reads index
                    // 2. A row past the end of OITW, such as a new empty line, is ignored.
                    if (itemEvent.Row - 1 >= dataSource.Size) 
                        return;
                    // TrimEnd with an empty array removes trailing whitespace, so padded codes
                    // compare equal to the codes stored by GetWarehouses.
                    var warehouse = dataSource.GetValue("WhsCode", itemEvent.Row - 1).TrimEnd(Array.Empty<char>());
                    if (string.IsNullOrEmpty(warehouse))
                        return;
                    // Uses the value typed in the matrix cell, not the data source value, because
                    // the data source may not yet hold the edit.
                    var itemCost = GetWarehouseCost(FormUID, itemEvent);
                    if (!ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                    {
                        ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());
                        ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse,
                            itemCost, true));
                    }
                    else
                    {
                        // An existing entry for this warehouse is updated in place and flagged
                        // changed. A warehouse not seen before gets a new entry, so each warehouse
                        // appears at most once.
                        var warehouseCostStatus = ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Where(x => x.Warehouse == warehouse)
                            .FirstOrDefault();
                        if (warehouseCostStatus != null)
                        {
                            warehouseCostStatus.IsChanged = true;
                            warehouseCostStatus.Cost = itemCost;
                        }
                        else
                        {
                            ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(
                                warehouse, itemCost, true));
                        }
                    }

                    break;
                }

                // Planning fields share one status object per form. It is created on the first
                // edit and then kept, so changes to different fields build up on it.
                case "97":
                case "123":
                case "1320002074":
                case "iLeadTimE":
                case "104":
                case "MaxOQtTbx":
                {
                    if (!ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(FormUID))
                        ItemMasterDataForm.ItemPlaningDataStatus.Add(FormUID, new ItemPlaningDataUpdateStatus());

                    var itemPlaningDataUpdateStatus = ItemMasterDataForm.ItemPlaningDataStatus[FormUID];

                    // Each control UID is mapped to its OITM field and parsed to the type its
                    // property expects.
                    switch (itemEvent.ItemUID)
                    {
                        case "97":
                            itemPlaningDataUpdateStatus.OrderMultiple = GetDoubleValue(FormUID, "OrdrMulti");
                            break;
                        case "123":
                            itemPlaningDataUpdateStatus.LeadTime = GetIntValue(FormUID, "LeadTime");
                            break;
                        case "1320002074":
                            itemPlaningDataUpdateStatus.ToleranceDays = GetIntValue(FormUID, "ToleranDay");
                            break;
                        case "iLeadTimE":
                            itemPlaningDataUpdateStatus.InternalLeadTime = GetStringValue(FormUID, "U_ILeadTime");
                            break;
                        case "104":
                            itemPlaningDataUpdateStatus.MinimumOrderQuantity = GetDoubleValue(FormUID, "MinOrdrQty");
                            break;
                        case "MaxOQtTbx":
                            itemPlaningDataUpdateStatus.MaximumOrderQuantity = GetDoubleValue(FormUID, "U_MaxOrdrQty");
                            break;
                    }

                    break;
                }
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Combo boxes "73", "49" and "36" feed the same planning status object as the validate
            // handler. This path has no ItemChanged check, so every selection is stored.
            switch (itemEvent.ItemUID)
            {
                case "73":
                case "49":
                case "36":
                    if (!ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(FormUID))
                        ItemMasterDataForm.ItemPlaningDataStatus.Add(FormUID, new ItemPlaningDataUpdateStatus());
                    var itemPlaningDataUpdateStatus = ItemMasterDataForm.ItemPlaningDataStatus[FormUID];
                    switch (itemEvent.ItemUID)
                    {
                        case "73":
                            itemPlaningDataUpdateStatus.PlaningMethod = GetStringValue(FormUID, "PlaningSys");
                            break;
                        case "49":
                            itemPlaningDataUpdateStatus.ProcurementMethod = GetStringValue(FormUID, "PrcrmntMtd");
                            break;
                        case "36":
                            itemPlaningDataUpdateStatus.OrderInterval = GetIntValue(FormUID, "OrdrIntrvl");
                            break;
                    }

                    break;
            }
        }

        private string GetStringValue(string formUid, string fieldName)
        {
            // Looks up the form by UID and reads row 0 of OITM with trailing whitespace removed.
            // Each call walks the COM chain again, and the objects are not released here.
            return ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITM").GetValue(fieldName, 0)
                .TrimEnd(Array.Empty<char>());
        }

        private int GetIntValue(string formUid, string fieldName)
        {
            // Parses with the invariant culture, so the text is read the same way whatever the
            // client locale.
            return Convert.ToInt32(GetStringValue(formUid, fieldName), CultureInfo.InvariantCulture);
        }

        private double GetDoubleValue(string formUid, string fieldName)
        {
            // The invariant culture reads a dot as the decimal separator, so "12.5" becomes 12.5
            // even under a comma locale.
            return Convert.ToDouble(GetStringValue(formUid, fieldName), CultureInfo.InvariantCulture);
        }


        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            RestoreDeleteMenuItemState(FormUID);
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // After the deactivate and close hooks run, the form's entry in ItemCodes is removed
            // so the static dictionary does not keep closed forms.
            RestoreDeleteMenuItemState(FormUID);
           
            if (ItemMasterDataForm.ItemCodes.ContainsKey(FormUID))
                ItemMasterDataForm.ItemCodes.Remove(FormUID);

            phantomValueChanged = false;
        }

        /// <summary>
        /// Layout is applied again on every resize, because the form moves its own items when its
        /// size changes.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                Resize(form);
            }
            catch
            {
                return;
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The selected-objects table is taken from the event and released with the event
            // object in the outer finally, whichever branch runs.
            var cflEvent = itemEvent.CFL_Event;
            var dataObject = cflEvent.SelectedObjects;
            try
            {
            // With no selection (the list was cancelled), nothing is changed.
            if (dataObject != null)
            {
                if (cflEvent.ChooseFromListUID == "CFL_BillOfMaterials")
                {
                    try
                    {
                        // Opens the chosen bill of materials by its Code. Any failure to open it
                        // is ignored without a message.
                        var bomCode = dataObject.GetValue("Code", 0).ToString();
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterials, false);
                    }
                        catch
                        {
                            // ignored
                        }
                }
                else if (cflEvent.ChooseFromListUID == "DORBEFEN_HiddenItemCosting")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {

                        // An empty Code returns early. The finally below still clears HdnItmCst.
                        var formCode = dataObject.GetValue("Code", 0).ToString();

                        if (string.IsNullOrEmpty(formCode))
                            return;

                        // Opens the chosen item costing record, then loads its data into a bean to
                        // read the cost category.
                        var newForm = FormOpener.OpenMasterDataForm("DORBEFEN_CITC", formCode, ObjectTypes.ItemCosting, true);

                        var tmp = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;
                        (tmp as UIUDOBean).LoadFromForm(newForm);

                        // Only when the category code is "000" is the total cost holder set up for
                        // the new form's UID.
                        if (tmp.U_CostCategoryCode == "000")
                        {
                            ItemCostingTools.InitializeTotalCostHolder(newForm.UniqueID, tmp);
                        }
                    }
                    catch (Exception ex)
                    {
                            // The failure is logged and also shown in the status bar. The finally
                            // below still runs.
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                    }
                    finally
                    {
                        // HdnItmCst is reset after every attempt, whether it succeeded, failed or
                        // returned early.
                        form.DataSources.UserDataSources.Item("HdnItmCst").ValueEx = "";
                    }
                }
                else if (cflEvent.ChooseFromListUID == "CFL_OcrCode")
                    SetChooseFromListData(dataObject, itemEvent, "U_OcrCode", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_OcrCode2")
                    SetChooseFromListData(dataObject, itemEvent, "U_OcrCode2", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_OcrCode3")
                    SetChooseFromListData(dataObject, itemEvent, "U_OcrCode3", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_OcrCode4")
                    SetChooseFromListData(dataObject, itemEvent, "U_OcrCode4", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_OcrCode5")
                    SetChooseFromListData(dataObject, itemEvent, "U_OcrCode5", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_ProjectCode")
                    SetChooseFromListData(dataObject, itemEvent, "U_ProjectCode", "PrjCode");
                else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode")
                    SetHeaderChooseFromListData(dataObject, itemEvent, "Dist1Tbx", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode2")
                    SetHeaderChooseFromListData(dataObject, itemEvent, "Dist2Tbx", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode3")
                    SetHeaderChooseFromListData(dataObject, itemEvent, "Dist3Tbx", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode4")
                    SetHeaderChooseFromListData(dataObject, itemEvent, "Dist4Tbx", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode5")
                    SetHeaderChooseFromListData(dataObject, itemEvent, "Dist5Tbx", "OcrCode");
                else if (cflEvent.ChooseFromListUID == "CFL_HeaderProjectCode")
                    SetHeaderChooseFromListData(dataObject, itemEvent, "ProjectTbx", "PrjCode");
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataObject);
                Memory.ReleaseComObject(cflEvent);
            }
        }

        /// <summary>
        /// Copies the cflField value from the first selected row into the fieldId column of matrix
        /// "28", on the row where the list was opened. A null table, an empty table or an empty
        /// value changes nothing.
        /// </summary>
        private void SetChooseFromListData(DataTable dataTable, PItemEvent itemEvent, string fieldId, string cflField)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                if (dataTable == null)
                    return;

                // ScopeGuard releases the Rows object when the using block ends, so it is not held
                // during the rest of the method.
                using (Memory.ScopeGuard(dataTable.Rows))
                {
                    if (dataTable.Rows.Count <= 0)
                        return;
                }

                var dataResult = dataTable.GetValue(cflField, 0).ToString();
                if (string.IsNullOrEmpty(dataResult))
                    return;

                var items = form.Items;
                var item = items.Item("28");
                var matrix = item.Specific as Matrix;
                var columns = matrix.Columns;
                var column = columns.Item(fieldId);
                var cells = column.Cells;
                // Matrix cells are indexed by the event's Row as it arrives, starting at 1. No
                // offset is applied, unlike the data source access in OnValidateAfter.
                var cell = cells.Item(itemEvent.Row);

                // All objects taken to reach the cell are released in one guard when this block
                // ends.
                using (Memory.ScopeGuard(cell, cells, column, columns, matrix, item, items))
                {
                    try
                    {
                        var editText = cell.Specific as EditText;
                        using (Memory.ScopeGuard(editText))
                        {
                            // Setting Value on the EditText goes through the UI, as if the user
                            // typed it. A failure, for example on a read-only cell, is ignored.
                            editText.Value = dataResult;
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Header version of SetChooseFromListData. It writes the first selected row's cflField
        /// value into the edit text editTextId, with the same checks for null, empty table and
        /// empty value.
        /// </summary>
        private void SetHeaderChooseFromListData(DataTable dataTable, PItemEvent itemEvent, string editTextId, string cflField)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                if (dataTable == null)
                    return;

                using (Memory.ScopeGuard(dataTable.Rows))
                {
                    if (dataTable.Rows.Count <= 0)
                        return;
                }

                var dataResult = dataTable.GetValue(cflField, 0).ToString();
                if (string.IsNullOrEmpty(dataResult))
                    return;

                var items = form.Items;
                var item = items.Item(editTextId);
                var editText = item.Specific as EditText;

                using (Memory.ScopeGuard(editText, item, items))
                {
                    try
                    {
                        editText.Value = dataResult;
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Accepts only form type "150", the same value given in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "150";
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // When item costs are not managed by warehouses, a costing folder is added and the
                // dimension columns are set hidden. Otherwise no folder is added and the columns
                // are set visible.
                if (!ItemCostingRestorationManager.IsItemCostManagedByWarehouses)
                {

                    AddCostingFolder(form);
                    HideDimensionColumns(form, false);
                }
                else
                {
                    HideDimensionColumns(form, true);
                }

                FormUpdater.UpdateFormEx(form, itemEvent.FormTypeEx, "UI/Forms/SAP/ItemMasterData/DORBEFEN_ItemMasterDataForm.xml", "ItmMstData");
                SetCostingControls(form);

                // Each call places an item under another, and the pairs form a chain. iLeadTimL
                // goes under "1320002076", then "94" under iLeadTimL, then MaxOQtLbl under "94",
                // and the same pattern holds for the edit texts. The order must be kept so each
                // anchor is placed before its dependent.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "1320002076", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "1320002074", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "94", "iLeadTimL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "104", "iLeadTimE", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtLbl", "94", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtTbx", "104", true, true);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Lays out three parallel columns of six rows for the five dimensions and the project. The
        /// rows are the labels at item "76", the link arrows just left of item "80", and the text
        /// boxes at item "80". All three use the same step so each row lines up across the columns.
        /// </summary>
        private void SetCostingControls(Form form)
        {
            const int costingFormSpacing = 20;
            const int arrowLeftOffset = 17;
            var items = form.Items;
            var matrixItem = items.Item("76");
            var matrixWidthItem = items.Item("80");
            var matrixItemLeft = matrixItem.Left;
            var matrixItemTop = matrixItem.Top;
            // Labels are 20 pixels narrower than "76", which keeps the arrow links that sit next
            // to the text boxes from overlapping them.
            var matrixItemWidth = matrixItem.Width - costingFormSpacing;
            var matrixItemHeight = matrixItem.Height;
            var matrixItemWidthLeft = matrixWidthItem.Left;
            var matrixItemWidthTop = matrixWidthItem.Top;
            var matrixItemWidthWidth = matrixWidthItem.Width;
            var matrixItemWidthHeight = matrixWidthItem.Height;
            // Arrows sit 17 pixels left of item "80" and one pixel above the label row. For
            // example, with "80" at left 300 and "76" at top 100, the first arrow is at 283 and
            // top 99.
            var arrowLeft = matrixItemWidthLeft - arrowLeftOffset;
            var arrowTop = matrixItemTop - 1;
            var arrowWidth = 13;
            var arrowHeight = 14;
            // Each row moves down by the label height plus one. With a height of 14 and a start of
            // 100, labels are placed at 100, 115, 130, 145, 160 and 175.
            var increment = matrixItemHeight + 1;
            var arrowItemsUid = new List<string>(1)
            {
                "Dist1Lbl", "Dist2Lbl",
                "Dist3Lbl",
                "Dist4Lbl", "Dist5Lbl",
                "ProjectLbl"
            };
            var arrowLinkItemsUid = new List<string>(1)
            {
                "Dist1Lnk",
                "Dist2Lnk", "Dist3Lnk",
                "Dist4Lnk", "Dist5Lnk",
                "ProjectLnk"
            };
            var tboxItemsUid = new List<string>(1)
            {
                "Dist1Tbx",
                "Dist2Tbx",
                "Dist3Tbx",
                "Dist4Tbx", "Dist5Tbx",
                "ProjectTbx"
            };

            try
            {
                var top = matrixItemTop;
                // The lambda changes the captured top, so it must be reset before each list. Here
                // it starts at the top of "76".
                arrowItemsUid.ForEach(x =>
                {
                    var item = items.Item(x);
                    using (Memory.ScopeGuard(item))
                    {
                        item.Left = matrixItemLeft;
                        item.Top = top;
                        item.Width = matrixItemWidth;
                        item.Height = matrixItemHeight;
                    }

                    top += increment;
                });
                // Arrows start one pixel higher than the labels and move by the same step.
                top = arrowTop;
                arrowLinkItemsUid.ForEach(x =>
                {
                    var item = items.Item(x);

                    using (Memory.ScopeGuard(item))
                    {
                        item.Left = arrowLeft;
                        item.Top = top;
                        item.Width = arrowWidth;
                        item.Height = arrowHeight;
                    }

                    top += increment;
                });
                // Text boxes start at the top of "80" and use its left, width and height.
                top = matrixItemWidthTop;
                tboxItemsUid.ForEach(x =>
                {
                    var item = items.Item(x);

                    using (Memory.ScopeGuard(item))
                    {
                        item.Left = matrixItemWidthLeft;
                        item.Top = top;
                        item.Width = matrixItemWidthWidth;
                        item.Height = matrixItemWidthHeight;
                    }
                    
                    top += increment;
                });
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Sets the Visible flag of the six dimension and project columns in matrix "28" to the
        /// value passed in. A column that is missing or cannot be changed is skipped, and the
        /// remaining columns are still set.
        /// </summary>
        private void HideDimensionColumns(Form form, bool visible)
        {
            var items = form.Items;
            var costMatrix = items.Item("28");
            var matrix = costMatrix.Specific as Matrix;
            var columns = matrix.Columns;
            var formColumnsUid = new List<string>(1)
            {
                "U_OcrCode", "U_OcrCode2", "U_OcrCode3", "U_OcrCode4", "U_OcrCode5", "U_ProjectCode"
            };

            try
            {
                formColumnsUid.ForEach(x =>
                {
                    var column = columns.Item(x);

                    try
                    {
                        using (Memory.ScopeGuard(column))
                        {
                            column.Visible = visible;
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                });
            }
            finally
            {
                Memory.ReleaseComObject(columns, matrix, costMatrix, items);
            }
        }

        /// <summary>
        /// Creates the "CostTab" folder just right of folder "1320002069" at the same size. It is
        /// grouped with that folder so the two act as tabs of one set, and it is bound to pane
        /// 10001.
        /// </summary>
        private void AddCostingFolder(Form form)
        {
            var items = form.Items;
            var matrixItem = items.Item("1320002069");

            try
            {
                // Items.Add would fail if "CostTab" already existed. OnFormLoadBefore calls this
                // only once per form load.
                var costingFolder = items.Add("CostTab", BoFormItemTypes.it_FOLDER);

                try
                {
                    costingFolder.Left = matrixItem.Left + matrixItem.Width;
                    costingFolder.Top = matrixItem.Top;
                    costingFolder.Height = matrixItem.Height;
                    costingFolder.Width = matrixItem.Width;

                    var specific = costingFolder.Specific as Folder;

                    try
                    {
                        specific.GroupWith("1320002069");
                        specific.Caption =
                            Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CostingFolder");
                        specific.AutoPaneSelection = true;
                        // AutoPaneSelection with Pane 10001 lets the folder switch panes by
                        // itself. OnItemPressedAfter also sets PaneLevel to the same value.
                        specific.Pane = 10001;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(specific);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(costingFolder);
                }
            }
            finally
            {
                Memory.ReleaseComObject(matrixItem, items);
            }
        }

        /// <summary>
        /// Checks the internal lead time before the system accepts it. An invalid value shows an
        /// error and cancels the validate, so the invalid entry cannot pass.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var item = items.Item("iLeadTimE");
                var value = item.Specific as EditText;
                try
                {
                    // The text goes to DateAndTimeConversionsToolClass.ValidateInternalLeadTime,
                    // which decides whether the format is accepted.
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(value.Value.ToString()))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"),
                            SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception during the check is logged and shown, but the event is not
                    // cancelled, so validation continues.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(value, item, items, form);
                }
            }
        }
        /// <summary>
        /// Writes the parent's UID into the "ParentForm" user data source of the opened form. That
        /// data source must exist on the target form, or the Item lookup throws.
        /// </summary>
        private void SetParentForm(string parentFormId, Form form)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var userDataSource = userDataSources.Item("ParentForm");
            try
            {
                userDataSource.ValueEx = parentFormId;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource, userDataSources, dataSource);
            }
        }
        /// <summary>
        /// Returns every VendorCode in ITM2 for the item, in the order the query returns them,
        /// moving through the result with MoveNext. With no rows it returns an empty list.
        /// </summary>
        private List<string> GetPreferredVendors(string token, string itemCode)
        {
            var qManager = new QueryManager();
            qManager.SimpleTableName = "ITM2";
            qManager.SetSimpleResultFields("VendorCode");
            qManager.SetSimpleWhereFields("ItemCode");

            using (var resultSet = qManager.ExecuteSimpleParameters("", new object[] { itemCode }))
            {
                int resultSetSize = resultSet.RecordCount;
                if (resultSetSize == 0)
                    return new List<string>(1);
                var result = new List<string>(1);
                for (var i = 0; i < resultSetSize; i++)
                {
                    result.Add(resultSet.Fields.Item("VendorCode").Value);
                    resultSet.MoveNext();
                }

                return result;
            }
        }

        private string GetPreferredVendorsCode(string token, string itemCode)
        {
            var qManager = new QueryManager();
            qManager.SimpleTableName = "@DORBEFEN_OPVR";
            qManager.SetSimpleResultFields("Code");
            qManager.SetSimpleWhereFields("U_ItemCode");

            using (var resultSet = qManager.ExecuteSimpleParameters(token, new object[] { itemCode }))
            {
                if (resultSet.RecordCount == 0)
                    return "";
                return resultSet.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Builds one condition, inside a single pair of brackets, requiring U_ItemCode to equal
        /// the item. An empty or null item code throws, and the picker handler reports the
        /// exception.
        /// </summary>
        private Conditions SetBomCflConditions(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
                throw new Exception("Invalid item code value.");

            var conditions = new Conditions();
            var condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "U_ItemCode";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = itemCode;
            condition.BracketCloseNum = 1;

            return conditions;
        }
        
        private void RestoreDeleteMenuItemState(string FormUID)
        {
        }

        /// <summary>
        /// Collects the warehouse codes of every OITW row, trimmed, skipping rows whose code is
        /// empty, such as a blank last line.
        /// </summary>
        private List<string> GetWarehouses(string formUid)
        {
            var dataSource = ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITW");
            var result = new List<string>();
            for (var index = 0; index < dataSource.Size; ++index)
            {
                var str = dataSource.GetValue("WhsCode", index).TrimEnd(Array.Empty<char>());
                if (!string.IsNullOrEmpty(str))
                    result.Add(str);
            }

            return result;
        }

        private string GetValuationMethod(string formUid)
        {
            // Returns EvalSystem from the item header. The cost handlers act only when this equals
            // "S".
            return ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITM").GetValue("EvalSystem", 0)
                .TrimEnd(Array.Empty<char>());
        }

        private double GetCost(string formUid)
        {
            // Parses the item's AvgPrice with the invariant culture. This value is used for every
            // warehouse when the cost status is rebuilt.
            return Convert.ToDouble(ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITM")
                .GetValue("AvgPrice", 0).TrimEnd(Array.Empty<char>()), CultureInfo.InvariantCulture);
        }

        private double GetWarehouseCost(string formUid, PItemEvent itemEvent)
        {
            // Reads the edited cell of column "22" on the event row of matrix "28", so the cost is
            // the value just typed.
            var editText = (ConnectionHolder.Application.Forms.Item(formUid).Items.Item("28").Specific as Matrix).Columns.Item("22").Cells
                .Item(itemEvent.Row).Specific as EditText;
            return Convert.ToDouble(editText.Value, CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Repeats the planning-field chain from OnFormLoadBefore, then places "inlvdts" under
        /// "206" with different flags. These calls sit outside the try, so their exceptions reach
        /// the catch in OnFormResizeAfter.
        /// </summary>
        private void Resize(Form form)
        {
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "1320002076", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "1320002074", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "94", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "104", "iLeadTimE", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtLbl", "94", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtTbx", "104", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "inlvdts", "206", false, true);
            try
            {
                var items = form.Items;
                var itemI1880000005 = items.Item("1880000005");
                var itemI1880000006 = items.Item("1880000006");
                var lblPackSize = items.Item("PckSizeLbl");
                var tboxPackSize = items.Item("PckSizeTbx");

                try
                {
                    // The pack size label goes one row above item "1880000005" with a one-pixel
                    // gap. With top 200 and height 15, its top becomes 184. The text box uses
                    // "1880000006" the same way.
                    lblPackSize.Top = itemI1880000005.Top - itemI1880000005.Height - 1;
                    lblPackSize.Left = itemI1880000005.Left;
                    lblPackSize.Width = itemI1880000005.Width;
                    lblPackSize.Height = itemI1880000005.Height ;
                    tboxPackSize.Top = itemI1880000006.Top - itemI1880000006.Height - 1;
                    tboxPackSize.Left = itemI1880000006.Left;
                    tboxPackSize.Width = itemI1880000006.Width;
                    tboxPackSize.Height = itemI1880000006.Height;
                    
                }
                finally
                {
                    // The four items and the Items collection are released after the layout, even
                    // if setting a size threw. The outer catch ignores any such failure.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] {tboxPackSize ,lblPackSize,itemI1880000006, itemI1880000005 ,items});
                }
            }
            catch
            {
                // ignored
            }
            
        }
    }
}
