/*
 * Handles link-arrow presses on the manufacturing order form's matrices and grids. Each press is
 * resolved to a key for the clicked row. That key then opens the matching master data or document
 * form, or it retargets the column's linked button so the platform's own handling opens the right
 * object. The checks are separate if blocks rather than one else chain, so one press can pass
 * through several of them. SetBubbleEvent(false) suppresses the default link handling. Event rows
 * are one-based: grids map them with GetDataTableRowIndex, while data sources and child beans take
 * them minus one.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        #region Matrix events

        /// <summary>
        /// Dispatches on the pair of item UID and column UID. A press that matches no branch still
        /// goes through the bean-loading section further down before returning with bubbling
        /// untouched.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Kept for the grid check below, which decides from the item type rather than its
                // UID.
                Item item = form.Items.Item(itemEvent.ItemUID);

                #region YellowArrowEvent

                // The three distribution-rule branches hand the row to
                // SelectDistributionRuleEventHandler and stop bubbling. They differ only in the
                // matrix name and the child object type passed last (ItemMRP, CoProductMRP or
                // ScrapMRP).
                if (itemEvent.ItemUID.Equals("Items") && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    Form frm = application.Forms.Item(itemEvent.FormUID);

                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(
                        ObjectTypes.ManufacturingOrder, "Items", itemEvent.Row, frm, form.UniqueID, Objects.ItemMRP.ToString());
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID.Equals("CoProducts") && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    Form frm = application.Forms.Item(itemEvent.FormUID);

                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(
                        ObjectTypes.ManufacturingOrder, "CoProducts", itemEvent.Row, frm, form.UniqueID, Objects.CoProductMRP.ToString());
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID.Equals("Scraps") && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    Form frm = application.Forms.Item(itemEvent.FormUID);

                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(
                        ObjectTypes.ManufacturingOrder, "Scraps", itemEvent.Row, frm, form.UniqueID, Objects.ScrapMRP.ToString());
                    SetBubbleEvent(false);
                }


                #endregion

                #region YellowArrowEvent - Operation/Resource properties

                // In the operation and resource property grids, the work-instruction column opens
                // the work instruction master data form. These grids also reach the grid switch
                // further down, which has no U_WordCode case, so nothing more happens there.
                if (itemEvent.ItemUID == "OperPrpGrd" && itemEvent.ColUID == "U_WordCode")
                {
                    Grid grid = form.Items.Item("OperPrpGrd").Specific as Grid;
                    // Converts the visible grid row into the data table row, which is the index
                    // GetValue expects.
                    int row = grid.GetDataTableRowIndex(itemEvent.Row);

                    // The grid holds the work instruction's own code, but the master data form is
                    // keyed by the table's Code. GetCodeFor looks that key up in @DORBEFEN_OWRD.
                    string workInstructionCode = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", row));

                    FormOpener.OpenMasterDataForm("DORBEFEN_34", workInstructionCode, ObjectTypes.WorkInstruction);
                    SetBubbleEvent(false);
                }

                if (itemEvent.ItemUID == "ResPrpGrd" && itemEvent.ColUID == "U_WordCode")
                {
                    Grid grid = form.Items.Item("ResPrpGrd").Specific as Grid;
                    int row = grid.GetDataTableRowIndex(itemEvent.Row);

                    string workInstructionCode = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", row));

                    FormOpener.OpenMasterDataForm("DORBEFEN_34", workInstructionCode, ObjectTypes.WorkInstruction);
                    SetBubbleEvent(false);
                }



                #endregion

                #region YellowArrowEvent - LinkedObjecte

                // Applies only on the manufacturing order form type, in the Documents matrix, for
                // one of three entry columns. Each of these has a paired type column on the same
                // row.
                if (itemEvent.FormTypeEx == "DORBEFEN_ManufacOrd" &&
                    itemEvent.ItemUID == "Documents" &&
                    (itemEvent.ColUID == "oprEnCol" || itemEvent.ColUID == "adjEnCol" || itemEvent.ColUID == "baseEnCol"))
                {
                    var documentFrom = itemEvent.CurrentForm;
                    var documentMatrix = ((Matrix)documentFrom.Items.Item(itemEvent.ItemUID).Specific);
                    var column = documentMatrix.Columns.Item(itemEvent.ColUID);
                    // The entry is trimmed here because the empty checks below compare against it.
                    string entryValue = ((EditText)documentMatrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value.Trim();
                    string typeColUID = "";

                    // The enclosing condition admits only these three columns, so typeColUID is
                    // always set after the switch.
                    switch (itemEvent.ColUID)
                    {
                        case "oprEnCol":
                            typeColUID = "oprTpCol";
                            break;
                        case "adjEnCol":
                            typeColUID = "adjTpCol";
                            break;
                        case "baseEnCol":
                            typeColUID = "baseTpCol";
                            break;
                    }
                    string typeValue = ((ComboBox)documentMatrix.GetCellSpecific(typeColUID, itemEvent.Row)).Value;

                    // For types 59 and 60 the column's linked button is pointed at goods receipt
                    // or goods issue. Bubbling stays on, so the platform's own link handling opens
                    // the entry.
                    if (typeValue == 59.ToString())
                    {

                        LinkedButton lnkProductionButton = ((LinkedButton)column.ExtendedObject);
                        lnkProductionButton.LinkedObject = BoLinkedObject.lf_GoodsReceipt;
                        lnkProductionButton.LinkedObjectType = "59";
                    }
                    else if (typeValue == 60.ToString())
                    {

                        LinkedButton lnkIssueButton = ((LinkedButton)column.ExtendedObject);
                        lnkIssueButton.LinkedObject = BoLinkedObject.lf_GoodsIssue;
                        lnkIssueButton.LinkedObjectType = "60";
                    }
                    else if (typeValue == "999000002" && !string.IsNullOrEmpty(entryValue))
                    {
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_24", entryValue, ObjectTypes.PickList);
                        SetBubbleEvent(false);
                    }
                    else if (typeValue == "999000003" && !string.IsNullOrEmpty(entryValue))
                    {
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_53", entryValue, ObjectTypes.LaborConfirmation);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        // Any other type, including the two above when their entry is empty, is
                        // written into the button's object type and left to default handling.
                        LinkedButton defaultButton = ((LinkedButton)column.ExtendedObject);
                        defaultButton.LinkedObjectType = typeValue;
                    }
                }
                #endregion

                // The item code column of Documents opens the bill of materials for the item's
                // default revision. When none exists, bubbling continues.
                if (itemEvent.FormTypeEx.Equals("DORBEFEN_ManufacOrd") && itemEvent.ItemUID.Equals("Documents") && itemEvent.ColUID.Equals("itemCdCol"))
                {
                    var itemCode = ManufacturingOrderForm.GetDocumentsLine(form, itemEvent.Row).ItemCode;
                    if (Technology.BillOfMaterialExists(string.Empty, itemCode, ItemDetails.GetDefaultRevision(string.Empty, itemCode).Code))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode, ItemDetails.GetDefaultRevision(string.Empty, itemCode).Code);
                        SetBubbleEvent(false);
                    }
                }

                //  OBJECT NUMBERS OPENING

                if (item.Type == BoFormItemTypes.it_GRID)
                {
                    // Every grid on the form reaches this switch, so the case is chosen by column
                    // alone. The property case alone also branches on which grid was pressed.
                    Grid grid = item.Specific as Grid;

                    int row = grid.GetDataTableRowIndex(itemEvent.Row);

                    switch (itemEvent.ColUID)
                    {
                        // The machine code is resolved to its resource key. Bubbling is stopped
                        // even when the cell is empty and no form opens.
                        case "U_MachineCode":

                            string machineCode = grid.DataTable.GetValue("U_MachineCode", row);
                            if (!string.IsNullOrEmpty(machineCode))
                            {
                                string resourceCode = Technology.GetResourceCode(string.Empty, machineCode);
                                FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCode, ObjectTypes.Resource);
                            }
                            SetBubbleEvent(false);
                            break;

                        case "U_RscCode":
                        case "RresourceName":

                            // Both the code and the name column read U_RscCode, so pressing the
                            // name opens the same resource.
                            string resourceCode1 = grid.DataTable.GetValue("U_RscCode", row);

                            resourceCode1 = Technology.GetResourceCode(string.Empty, resourceCode1);
                            if (!string.IsNullOrEmpty(resourceCode1))
                            {
                                // The resource form must be open before the bean can be loaded
                                // from it. The bean is then used to enable cyccap only when the
                                // resource has U_HasCycles set to Yes.
                                var form2 = FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCode1, ObjectTypes.Resource);
                                var res = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource);
                                ((UIUDOBean)res).LoadFromForm(form2);
                                Item cycles = form2.Items.Item("cyccap");

                                if (res.U_HasCycles == YesNoType.Yes)
                                {
                                    cycles.Enabled = true;
                                }
                                else
                                {
                                    cycles.Enabled = false;

                                }
                            }
                            SetBubbleEvent(false);
                            break;

                        case "U_PrpCode":
                        case "PrpName":
                            // Both the code and the name column read U_PrpCode. The grid UID then
                            // selects which property-definition form and lookup apply.
                            string propertyCode = (string)grid.DataTable.GetValue("U_PrpCode", row);

                            string masterDataUniqueForm = string.Empty;
                            string propertyDefinitionCode = string.Empty;
                            // For a grid other than the three named below, propertyDefinitionCode
                            // stays empty, so nothing opens, yet bubbling is still stopped.
                            ObjectTypes masterDataObjectType = ObjectTypes.Resource;

                            if (itemEvent.ItemUID == "ResPrpGrd")
                            {
                                masterDataUniqueForm = "DORBEFEN_17";
                                masterDataObjectType = ObjectTypes.ResourcePropertyDefinition;
                                propertyDefinitionCode = Technology.GetResourcePropertyCode(string.Empty, propertyCode);
                            }
                            if (itemEvent.ItemUID == "OperPrpGrd")
                            {
                                propertyDefinitionCode = Technology.GetOperationPropertyCode(string.Empty, propertyCode);
                                masterDataUniqueForm = "DORBEFEN_16";
                                masterDataObjectType = ObjectTypes.OperationPropertyDefinition;
                            }
                            if (itemEvent.ItemUID == "OBPprpGrp")
                            {
                                masterDataUniqueForm = "DORBEFEN_18";
                                masterDataObjectType = ObjectTypes.IOPropertyDefinition;
                                propertyDefinitionCode = Technology.GetIOPropertyCode(string.Empty, propertyCode);
                            }
                            if (!string.IsNullOrEmpty(propertyDefinitionCode))
                            {
                                FormOpener.OpenMasterDataForm(masterDataUniqueForm, propertyDefinitionCode, masterDataObjectType);
                            }
                            SetBubbleEvent(false);
                            break;

                        // Forwards the press to the U_ItemCode column. It passes the event row,
                        // not the data table row, so that column's own link behaviour runs for the
                        // same visible line.
                        case "ItemName":
                            (grid.Columns.Item("U_ItemCode") as EditTextColumn).PressLink(itemEvent.Row);
                            SetBubbleEvent(false);
                            break;

                        case "U_OprCode":
                        case "OprName":
                            // The operation code in the grid is mapped to the operation master key
                            // before the form opens. The key is not checked for empty here.
                            string operationCode = grid.DataTable.GetValue("U_OprCode", row);
                            var operationMasterKey = Technology.GetOperationCode(string.Empty, operationCode);
                            FormOpener.OpenMasterDataForm("DORBEFEN_14", operationMasterKey, ObjectTypes.Operation);
                            SetBubbleEvent(false);
                            break;

                        default:
                            break;
                    }
                }


                // The Operation matrix is read through the @DORBEFEN_MOR12 data source, whose
                // offsets are zero-based. Row 4 in the matrix, for example, is offset 3.
                if (itemEvent.ItemUID == "Operation")
                {

                    switch (itemEvent.ColUID)
                    {
                        case "U_OprCode":
                            string operationCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12").GetValue("U_OprCode", itemEvent.Row - 1).Trim();
                            var operationMasterKey = Technology.GetOperationCode(string.Empty, operationCode);
                            FormOpener.OpenMasterDataForm("DORBEFEN_14", operationMasterKey, ObjectTypes.Operation);
                            SetBubbleEvent(false);
                            break;

                        case "OprProtCol":
                            // Lookup failures are passed on to the event framework, and bubbling
                            // is then left on.
                            try
                            {
                                string protocolCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12").GetValue("U_TestProtocolNo", itemEvent.Row - 1).Trim();
                                // This query maps the protocol number shown in the row to the Code
                                // key of @DORBEFEN_OTCL. An empty result opens nothing.
                                string protocolMasterKey = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", protocolCode);
                                if (!string.IsNullOrEmpty(protocolMasterKey))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_51", protocolMasterKey, ObjectTypes.TestProtocol);
                                }
                                SetBubbleEvent(false);
                            }
                            catch { throw; }
                            break;
                        // Unlike the protocol case, exceptions here are swallowed. If reading the
                        // entry fails, no form opens and SetBubbleEvent(false) is never reached.
                        case "OprQCTest":
                        case "OprQCStat":
                            try
                            {
                                string entry = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12").GetValue("U_QCTestDocEntry", itemEvent.Row - 1).Trim();
                                if (!string.IsNullOrEmpty(entry))
                                {
                                    FormOpener.OpenDocumentForm("DORBEFEN_OQCT", entry, ObjectTypes.QCTest);
                                }
                                SetBubbleEvent(false);
                            }
                            catch { }
                            break;

                    }
                }


                // The time-entry column uses the line's TimeEntry as the key in both cases. A
                // non-zero AdjustOperationEntry selects the adjust operation confirmation form
                // over the operation confirmation form.
                if (itemEvent.ItemUID == "Documents" && itemEvent.ColUID == "TReTCol")
                {
                    var oDocumentsChild = ManufacturingOrderForm.GetDocumentsLine(form, itemEvent.Row);
                    var documentEntry = oDocumentsChild.TimeEntry;
                    if (oDocumentsChild.AdjustOperationEntry != 0)
                    {
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_87", documentEntry.ToString(), ObjectTypes.AdjustOperationConfirmation);
                    }
                    else
                    {
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_86", documentEntry.ToString(), ObjectTypes.OperationConfirmation);
                    }
                    SetBubbleEvent(false);
                }
                // The pick entry column opens a labor confirmation when the pick type is
                // 999000003, otherwise a pick list. The entry is not trimmed or checked for empty.
                if (itemEvent.ItemUID == "Documents" && itemEvent.ColUID == "PiECol")
                {
                    var documentFrom = itemEvent.CurrentForm;
                    var documentMatrix = ((Matrix)documentFrom.Items.Item(itemEvent.ItemUID).Specific);
                    var entryValue = ((EditText)documentMatrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value;
                    var documentType = ((ComboBox)documentMatrix.GetCellSpecific("pickTpCol", itemEvent.Row));

                    if (documentType.Value == "999000003")
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_53", entryValue, ObjectTypes.LaborConfirmation);
                    else
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_24", entryValue, ObjectTypes.PickList);

                    SetBubbleEvent(false);
                }


                //handle to open documents

                string gridUID = itemEvent.ItemUID;
                // From here on, every press that reached this point, whatever the earlier branches
                // did, loads a fresh manufacturing order bean from the whole form.
                string colUID = itemEvent.ColUID;
                int row1 = itemEvent.Row;
                // The bean gives typed access to the child lines, so item code and revision come
                // from the loaded data rather than from matrix cells.
                IManufacturingOrder bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                ((UIUDOBean)bean).LoadFromForm(form);

                if (gridUID.Equals("Items"))
                {
                    ((IUDOChildBean)bean.Items).SetCurrentLine(row1 -= 1);
                    var itemCode = bean.Items.U_ItemCode;
                    var revision = bean.Items.U_Revision;

                    // col_1 opens the bill of materials for the line's own revision when one
                    // exists, otherwise the item master data. col_3 opens item details and leaves
                    // bubbling on.
                    if (colUID.Equals("col_1"))
                    {
                        if (Technology.BillOfMaterialExists(string.Empty, itemCode, revision, false))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpanItemMasterData(itemCode);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (colUID.Equals("col_3"))
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenItemDetails(itemCode);
                }
                else if (gridUID.Equals("CoProducts"))
                {
                    ((IUDOChildBean)bean.Coproducts).SetCurrentLine(row1 -= 1);
                    // Same column handling as Items, reading the co-product child line.
                    var itemCode = bean.Coproducts.U_ItemCode;
                    var revision = bean.Coproducts.U_Revision;

                    if (colUID.Equals("col_1"))
                    {
                        if (Technology.BillOfMaterialExists(string.Empty, itemCode, revision, false))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpanItemMasterData(itemCode);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (colUID.Equals("col_3"))
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenItemDetails(itemCode);
                }
                else if (gridUID.Equals("Scraps"))
                {
                    ((IUDOChildBean)bean.Scraps).SetCurrentLine(row1 -= 1);
                    // Same column handling as Items, reading the scrap child line.
                    var itemCode = bean.Scraps.U_ItemCode;
                    var revision = bean.Scraps.U_Revision;

                    if (colUID.Equals("col_1"))
                    {
                        if (Technology.BillOfMaterialExists(string.Empty, itemCode, revision, false))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpanItemMasterData(itemCode);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (colUID.Equals("col_3"))
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenItemDetails(itemCode);
                }
                else if (gridUID.Equals("Phantoms"))
                {
                    ((IUDOChildBean)bean.Phantoms).SetCurrentLine(row1 -= 1);
                    // Phantoms have no distribution-rule branch above, so only the col_1 and col_3
                    // handling applies to them.
                    var itemCode = bean.Phantoms.U_ItemCode;
                    var revision = bean.Phantoms.U_Revision;

                    if (colUID.Equals("col_1"))
                    {
                        if (Technology.BillOfMaterialExists(string.Empty, itemCode, revision, false))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpanItemMasterData(itemCode);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (colUID.Equals("col_3"))
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenItemDetails(itemCode);
                }

                //OPEN SO
                if (itemEvent.ItemUID == "SalesOrd" && itemEvent.ColUID == "docNoCol")
                {
                    // A second bean is loaded so the sales order child line can be selected by the
                    // event row minus one.
                    try
                    {
                        IManufacturingOrder bean1 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        ((UIUDOBean)bean1).LoadFromForm(form);
                        ((IUDOChildBean)bean1.SalesOrders).SetCurrentLine(itemEvent.Row - 1);
                        // A document entry of zero or less opens nothing. The platform's sales
                        // order form is opened by entry.
                        if (bean1.SalesOrders.U_DocEntry > 0)
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Order, "", bean1.SalesOrders.U_DocEntry.ToString());
                    }
                    catch { throw; }
                    finally
                    {
                        // Runs on every path through the try, including a rethrown exception, so
                        // the platform never handles this column's link itself.
                        SetBubbleEvent(false);
                    }
                }

            }
            catch
            {
                // Exceptions go to the caller unchanged. Any SetBubbleEvent(false) already made in
                // this call stays in effect.
                throw;
            }
        }

        #endregion
    }
}
