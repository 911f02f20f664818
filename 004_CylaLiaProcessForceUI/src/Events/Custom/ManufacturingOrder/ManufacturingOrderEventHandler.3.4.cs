/*
 * Handles a link-arrow press on the manufacturing order form before the default behavior runs, and
 * decides which form to open from the item and column that were pressed. Each check is a separate
 * if or switch, not one chain, so a single press can pass through several blocks. Most blocks read
 * the row's key either from the grid's data table, from a database data source, or from a
 * manufacturing order document loaded from the form, and then open a form through FormOpener.
 * Calling SetBubbleEvent(false) stops the standard link action; blocks that skip it let the
 * standard action run, sometimes after retargeting the column's linked button.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// ItemUID, ColUID and Row identify the pressed cell. Matrix rows arrive 1-based, so lines
        /// read through SetCurrentLine or GetValue use Row - 1; a press on row 3 reads index 2.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Used by every later block, including the grid and property-grid lookups.
            var form = itemEvent.CurrentForm;
            var item = form.Items.Item(itemEvent.ItemUID);
            // Each of the three matrices below handles the OcrCodeDS column the same way and
            // differs only in the matrix name and the object name passed on. After this branch,
            // the item switch further down still loads the document, but it ignores OcrCodeDS.
            if (itemEvent.ItemUID.Equals("Items") && itemEvent.ColUID.Equals("OcrCodeDS"))
            {
                // The form is fetched again from the application's forms collection by FormUID.
                // Both the fetched form and the current form's UniqueID are passed to the
                // dispatcher along with the 1-based row.
                var _form = application.Forms.Item(itemEvent.FormUID);
                SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.ManufacturingOrder, "Items", itemEvent.Row, _form, form.UniqueID, Objects.ManufacturingOrderItems.ToString());
                // The distribution rule form takes the place of the standard link, so the default
                // action is cancelled.
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("CoProducts") && itemEvent.ColUID.Equals("OcrCodeDS"))
            {
                var _form = application.Forms.Item(itemEvent.FormUID);
                SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.ManufacturingOrder, "CoProducts", itemEvent.Row, _form, form.UniqueID, Objects.ManufacturingOrderCoProducts.ToString());
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID.Equals("Scraps") && itemEvent.ColUID.Equals("OcrCodeDS"))
            {
                var _form = application.Forms.Item(itemEvent.FormUID);
                SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.ManufacturingOrder, "Scraps", itemEvent.Row, _form, form.UniqueID, Objects.ManufacturingOrderScrap.ToString());
                SetBubbleEvent(false);
            }

            // The word code link in the operation and resource property grids is looked up by
            // value in @DORBEFEN_OWRD, and that record's code is opened in form DORBEFEN_34.
            if (itemEvent.ItemUID == "OperPrpGrd" && itemEvent.ColUID == "U_WordCode")
            {
                // The as-cast yields null if the item is not a Grid. GetDataTableRowIndex converts
                // the visible grid row into the data table row, and the value is read from that
                // row.
                var grd = form.Items.Item("OperPrpGrd").Specific as Grid;
                var row = grd.GetDataTableRowIndex(itemEvent.Row);
                string frm = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grd.DataTable.GetValue("U_WordCode", row));
                FormOpener.OpenMasterDataForm("DORBEFEN_34", frm, ObjectTypes.WordText, false);
                SetBubbleEvent(false);
            }
            // This block repeats the previous one for the resource property grid. The grid switch
            // further down has no U_WordCode case, so only this lookup runs for that column.
            if (itemEvent.ItemUID == "ResPrpGrd" && itemEvent.ColUID == "U_WordCode")
            {
                var grd = form.Items.Item("ResPrpGrd").Specific as Grid;
                var row = grd.GetDataTableRowIndex(itemEvent.Row);
                string frm = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grd.DataTable.GetValue("U_WordCode", row));
                FormOpener.OpenMasterDataForm("DORBEFEN_34", frm, ObjectTypes.WordText, false);
                SetBubbleEvent(false);
            }

            // Bubbling is not cancelled here. The standard link still fires, but it now targets
            // the object chosen from the row's oprTpCol value: "59" points it at goods receipt and
            // "60" at goods issue. Any other value leaves the button as it was. The oprEnCol block
            // further down also runs for this column and sets LinkedObjectType again from the same
            // cell.
            if (itemEvent.FormTypeEx.Equals("DORBEFEN_ManufacOrd") && itemEvent.ItemUID.Equals("Documents") && itemEvent.ColUID.Equals("oprEnCol"))
            {
                var _form = itemEvent.CurrentForm;
                var _matrix = (Matrix)_form.Items.Item("Documents").Specific;
                var _col = _matrix.Columns.Item("oprEnCol");
                var OrderTypeCombo = (ComboBox)_matrix.GetCellSpecific("oprTpCol", itemEvent.Row);
                var OrderType = OrderTypeCombo.Value;
                if (OrderType == "59")
                {
                    // Changing the column's linked button affects every row in the column, so each
                    // press sets it again from the pressed row.
                    var _btn = (LinkedButton)_col.ExtendedObject;
                    _btn.LinkedObject = BoLinkedObject.lf_GoodsReceipt;
                    _btn.LinkedObjectType = "59";
                }
                else if (OrderType == "60")
                {
                    var _btn = (LinkedButton)_col.ExtendedObject;
                    _btn.LinkedObject = BoLinkedObject.lf_GoodsIssue;
                    _btn.LinkedObjectType = "60";
                }
            }

            else if (itemEvent.FormTypeEx.Equals("DORBEFEN_ManufacOrd") && itemEvent.ItemUID.Equals("Documents") && itemEvent.ColUID.Equals("itemCdCol"))
            {
                // The whole Documents matrix is loaded into a fresh document so the pressed line's
                // item code can be read.
                var mor = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form, "Documents");
                mor.Documents.SetCurrentLine(itemEvent.Row - 1);
                string _itemCode = mor.Documents.U_ItemCode;
                // If the item has no bill of materials, bubbling continues and the column's
                // standard link runs instead.
                if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, _itemCode, string.Empty, false))
                {
                    // The bill of materials is chosen by the item's default revision, not by any
                    // revision stored on the row.
                    string _bom = ItemUtils.Technology.GetBomCode(string.Empty, _itemCode, ItemUtils.ItemDetails.GetDefaultRevision(string.Empty, _itemCode).Code);
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", _bom, ObjectTypes.BillOfMaterial, false);
                    SetBubbleEvent(false);
                }
            }


            // This applies to any grid on the form, so the column names below work the same in
            // every grid that has them. Columns not listed fall to default and leave bubbling
            // alone.
            if (item.Type == BoFormItemTypes.it_GRID)
            {
                var grid = item.Specific as Grid;
                var row = grid.GetDataTableRowIndex(itemEvent.Row);
                switch (itemEvent.ColUID)
                {
                    case "U_MachineCode":
                        string machineCode = grid.DataTable.GetValue("U_MachineCode", row);
                        if (!string.IsNullOrEmpty(machineCode))
                        {
                            // The machine code is turned into a resource code before the resource
                            // form is opened. Bubbling is cancelled even when the machine code is
                            // empty, so an empty cell opens nothing.
                            var frm = ItemUtils.Technology.GetResourceCode(string.Empty, machineCode);
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", frm, ObjectTypes.Resource, false);
                        }
                        SetBubbleEvent(false);
                        break;
                    case "U_RscCode":
                    case "RresourceName":
                        // Both the code column and the name column read U_RscCode from the same
                        // data row. That means pressing the name opens the same resource.
                        string resCode = grid.DataTable.GetValue("U_RscCode", row);
                        string resourceCode = ItemUtils.Technology.GetResourceCode(string.Empty, resCode);
                        if (!string.IsNullOrEmpty(resourceCode))
                        {
                            var frmRes = CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCode, ObjectTypes.Resource, false);

                            // The resource is read back from the form that was just opened. The
                            // cyccap item is enabled only when U_HasCycles is Yes; No or any other
                            // value disables it.
                            IResource res = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
                            (res as UIUDOBean).LoadFromForm(frmRes);
                            var cyccap = frmRes.Items.Item("cyccap");
                            if (res.U_HasCycles == ProcessForce.API.Enumerators.YesNoType.Yes)
                                cyccap.Enabled = true;
                            else
                                cyccap.Enabled = false;
                        }
                        SetBubbleEvent(false);
                        break;

                    case "U_PrpCode":
                    case "PrpName":
                        // The grid's UID decides the lookup, the form type and the object type.
                        // For example, OperPrpGrd resolves through GetOperationPropertyCode and
                        // opens DORBEFEN_16. For any other grid, prpFormCode stays empty, so
                        // nothing opens, but bubbling is still cancelled.
                        string prpCode = grid.DataTable.GetValue("U_PrpCode", row);
                        string formTypeCode = "";
                        string prpFormCode = string.Empty;
                        ObjectTypes objectType = ObjectTypes.Resource;
                        if (itemEvent.ItemUID == "ResPrpGrd")
                        {
                            formTypeCode = "DORBEFEN_17";
                            objectType = ObjectTypes.PropertyGroupResource;
                            prpFormCode = ItemUtils.Technology.GetResourcePropertyCode(string.Empty, prpCode);
                        }

                        if (itemEvent.ItemUID == "OperPrpGrd")
                        {
                            prpFormCode = ItemUtils.Technology.GetOperationPropertyCode(string.Empty, prpCode);
                            formTypeCode = "DORBEFEN_16";
                            objectType = ObjectTypes.PropertyGroupOperation;
                        }

                        if (itemEvent.ItemUID == "OBPprpGrp")
                        {
                            formTypeCode = "DORBEFEN_18";
                            objectType = ObjectTypes.PropertyGroupIOItem;
                            prpFormCode = ItemUtils.Technology.GetIOPropertyCode(string.Empty, prpCode);
                        }

                        if (!string.IsNullOrEmpty(prpFormCode))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm(formTypeCode, prpFormCode, objectType, false);
                        }

                        SetBubbleEvent(false);
                        break;

                    // The press is passed on to the U_ItemCode column of the same grid, so that
                    // column's own link opens the item. The visible row is passed, not the data
                    // table row.
                    case "ItemName":
                        //open Items masterdate
                        var ResourceLink = (grid.Columns.Item("U_ItemCode") as EditTextColumn);
                        ResourceLink.PressLink(itemEvent.Row);
                        SetBubbleEvent(false);
                        break;

                    case "U_OprCode":
                    case "OprName":
                        // Unlike the property case, the operation form is opened even when the
                        // lookup returns an empty code.
                        string oprCode = grid.DataTable.GetValue("U_OprCode", row);
                        string OprFormCode = ItemUtils.Technology.GetOperationCode(string.Empty, oprCode);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", OprFormCode, ObjectTypes.Operation, false);
                        SetBubbleEvent(false);
                        break;
                    default:
                        break;
                }
            }
            // The Operation matrix is read from the @DORBEFEN_MOR12 data source at Row - 1. This
            // assumes the matrix rows line up one to one with the data source records. Values are
            // trimmed before use.
            if (itemEvent.ItemUID == "Operation")
            {
                switch (itemEvent.ColUID)
                {
                    case "U_OprCode":
                        string operationCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12").GetValue("U_OprCode", itemEvent.Row - 1).Trim();
                        string frm = ItemUtils.Technology.GetOperationCode(string.Empty, operationCode);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", frm, ObjectTypes.Operation, false);
                        SetBubbleEvent(false);
                        break;

                    case "OprProtCol":
                        // Any exception is swallowed. Because SetBubbleEvent(false) is inside the
                        // try, a failure lets the standard link run.
                        try
                        {
                            // If the protocol number is empty or matches no record, the query
                            // result is empty and no form opens. Bubbling is still cancelled in
                            // that case.
                            string oprTestProtocolCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12").GetValue("U_TestProtocolNo", itemEvent.Row - 1).Trim();
                            // The protocol number in the row is mapped to the Code key of
                            // @DORBEFEN_OTCL, which is what the protocol form opens by.
                            string code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", oprTestProtocolCode);
                            if (!string.IsNullOrEmpty(code))
                            {
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_51", code, ObjectTypes.OperationShortTestProtocol, false);
                            }

                            SetBubbleEvent(false);
                        }
                        catch { }

                        break;

                    case "OprQCTest":
                    case "OprQCStat":
                        // Both the QC test column and the status column open the same QC test
                        // document, keyed by the row's U_QCTestDocEntry.
                        try
                        {
                            string testDocEntry = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12").GetValue("U_QCTestDocEntry", itemEvent.Row - 1).Trim();
                            // An empty entry opens nothing, but bubbling is still cancelled as
                            // long as no exception occurred.
                            if (!string.IsNullOrEmpty(testDocEntry))
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_OQCT", testDocEntry, ProcessForce.API.Core.ObjectTypes.OperationQCTest);
                            }
                            SetBubbleEvent(false);
                        }
                        catch { }

                        break;
                }
            }
            //Czasy pracy
            if (itemEvent.ItemUID == "Documents" && itemEvent.ColUID == "TReTCol")
            {
                // Both forms are opened with the row's U_TimeEntry value. A non-zero U_AdjustEntry
                // only chooses the adjustment form type over the time entry form type.
                var mor = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(form, "Documents");
                mor.Documents.SetCurrentLine(itemEvent.Row - 1);
                int TimeEntry = mor.Documents.U_TimeEntry;

                if (mor.Documents.U_AdjustEntry != 0)
                    FormOpener.OpenDocumentForm("DORBEFEN_87", TimeEntry.ToString(), ObjectTypes.WorkOrderTimeAdjustment);
                else
                    FormOpener.OpenDocumentForm("DORBEFEN_86", TimeEntry.ToString(), ObjectTypes.WorkOrderTimeEntry);

                SetBubbleEvent(false);
            }

            // The oprTpCol cell holds the row type. Two row types open internal documents
            // directly, but only when the entry cell is not empty. Every other case, including an
            // empty entry, sets the linked button's object type to the raw row type and lets the
            // standard link open it.
            if (itemEvent.ItemUID == "Documents" && itemEvent.ColUID == "oprEnCol")
            {
                var _matrix = (Matrix)form.Items.Item(itemEvent.ItemUID).Specific;
                var rowType = _matrix.GetCellSpecific("oprTpCol", itemEvent.Row).Value.Trim();
                string RawMaterialEntry = ((EditText)_matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value.Trim();
                if (rowType == "999000002" && !string.IsNullOrEmpty(RawMaterialEntry))
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_24", RawMaterialEntry, ObjectTypes.PurchaseRequest);
                    SetBubbleEvent(false);
                }
                else if (rowType == "999000003" && !string.IsNullOrEmpty(RawMaterialEntry))
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_53", RawMaterialEntry, ObjectTypes.PickList);
                    SetBubbleEvent(false);
                }
                else
                {
                    var _button = (LinkedButton)_matrix.Columns.Item(itemEvent.ColUID).ExtendedObject;
                    _button.LinkedObjectType = rowType;
                }

            }

            // Only the value "999000003" in pickTpCol opens a pick list; any other value,
            // including empty, opens a purchase request. The entry is used untrimmed and bubbling
            // is always cancelled.
            if (itemEvent.ItemUID == "Documents" && itemEvent.ColUID == "PiECol")
            {
                var _matrix = (Matrix)form.Items.Item(itemEvent.ItemUID).Specific;
                var RawMaterialEntry = (EditText)_matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row);
                var OrderType = (ComboBox)_matrix.GetCellSpecific("pickTpCol", itemEvent.Row);
                var entry = RawMaterialEntry.Value;
                if (OrderType.Value == "999000003")
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_53", entry, ObjectTypes.PickList);
                }
                else
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_24", entry, ObjectTypes.PurchaseRequest);
                }
                SetBubbleEvent(false);
            }
            // The whole document is loaded here on every link press, even for items the switch
            // below does not handle.
            string itemUID = itemEvent.ItemUID;
            string colUID = itemEvent.ColUID;
            int row1 = itemEvent.Row;
            // Unlike the earlier loads, no matrix name is passed, so the document is loaded from
            // the entire form.
            IManufacturingOrder mor1 = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            (mor1 as UIUDOBean).LoadFromForm(form);
            switch (itemUID)
            {
                case "Items":
                    // The assignment moves row1 to the 0-based line. The same pattern repeats for
                    // co-products, scraps and phantoms, each reading its own line collection.
                    mor1.Items.SetCurrentLine(row1 = row1 - 1);
                    string itemCode = mor1.Items.U_ItemCode;
                    string itemRevision = mor1.Items.U_Revision;
                    // In col_1, the bill of materials is opened when one exists for the line's
                    // item and revision; otherwise the item master data opens. Bubbling is
                    // cancelled in both cases.
                    if (colUID.Equals("col_1"))
                    {
                        if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemCode, itemRevision, false))
                        {
                            FormOpener.OpenBillOfMaterials(itemCode, itemRevision);
                            this.SetBubbleEvent(false);
                            break;
                        }
                        FormOpener.OpanItemMasterData(itemCode);
                        this.SetBubbleEvent(false);
                        break;
                    }
                    // For col_3, item details open and bubbling is not cancelled. Any other column
                    // leaves the default action alone.
                    if (!colUID.Equals("col_3"))
                    {
                        break;
                    }
                    FormOpener.OpenItemDetails(itemCode);
                    break;
                case "CoProducts":
                    // Co-products follow the same col_1 and col_3 rules as Items, reading the
                    // Coproducts line at the 0-based row.
                    mor1.Coproducts.SetCurrentLine(row1 = row1 - 1);
                    string CofpItemCode = mor1.Coproducts.U_ItemCode;
                    string CofpItemRevision = mor1.Coproducts.U_Revision;
                    if (colUID.Equals("col_1"))
                    {
                        if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, CofpItemCode, CofpItemRevision, false))
                        {
                            FormOpener.OpenBillOfMaterials(CofpItemCode, CofpItemRevision);
                            this.SetBubbleEvent(false);
                            break;
                        }
                        FormOpener.OpanItemMasterData(CofpItemCode);
                        this.SetBubbleEvent(false);
                        break;
                    }
                    if (!colUID.Equals("col_3"))
                    {
                        break;
                    }
                    FormOpener.OpenItemDetails(CofpItemCode);
                    break;
                case "Scraps":
                    // Scrap lines are handled the same way as Items and Co-products, with their
                    // own collection and revision.
                    mor1.Scraps.SetCurrentLine(row1 = row1 - 1);
                    string ScrapItemCode = mor1.Scraps.U_ItemCode;
                    string ScrapItemRevision = mor1.Scraps.U_Revision;
                    if (colUID.Equals("col_1"))
                    {
                        if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, ScrapItemCode, ScrapItemRevision, false))
                        {
                            FormOpener.OpenBillOfMaterials(ScrapItemCode, ScrapItemRevision);
                            this.SetBubbleEvent(false);
                            break;
                        }
                        FormOpener.OpanItemMasterData(ScrapItemCode);
                        this.SetBubbleEvent(false);
                        break;
                    }
                    if (!colUID.Equals("col_3"))
                    {
                        break;
                    }
                    FormOpener.OpenItemDetails(ScrapItemCode);
                    break;
                case "Phantoms":
                    // Phantom lines follow the same rules. A phantom with a bill of materials for
                    // its revision opens that bill; otherwise the item master data opens.
                    mor1.Phantoms.SetCurrentLine(row1 = row1 - 1);
                    string phanItemCode = mor1.Phantoms.U_ItemCode;
                    string phanItemRevision = mor1.Phantoms.U_Revision;
                    if (colUID.Equals("col_1"))
                    {
                        if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, phanItemCode, phanItemRevision, false))
                        {
                            FormOpener.OpenBillOfMaterials(phanItemCode, phanItemRevision);
                            this.SetBubbleEvent(false);
                            break;
                        }
                        FormOpener.OpanItemMasterData(phanItemCode);
                        this.SetBubbleEvent(false);
                        break;
                    }
                    if (!colUID.Equals("col_3"))
                    {
                        break;
                    }
                    FormOpener.OpenItemDetails(phanItemCode);
                    break;

            }
            // This loads the document and reads the pressed sales order line. The standard sales
            // order form opens only when U_DocEntry is positive; for example, an entry of 0 opens
            // nothing.
            if (itemEvent.ItemUID == "SalesOrd" && itemEvent.ColUID == "docNoCol")
            {
                try
                {
                    IManufacturingOrder mor = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (mor as UIUDOBean).LoadFromForm(form);
                    mor.SalesOrders.SetCurrentLine(itemEvent.Row - 1);
                    if (mor.SalesOrders.U_DocEntry > 0)
                    {
                        // The empty string is passed as the form type, and the key is the document
                        // entry as text.
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Order, "", mor.SalesOrders.U_DocEntry.ToString());
                    }
                }
                catch
                {

                }
                finally
                {
                    // Placed in finally so the standard link is cancelled whether the order
                    // opened, was skipped, or threw an exception that the catch swallowed.
                    SetBubbleEvent(false);
                }
            }
        }
    }
}
