/*
 * Routes link-arrow presses on the manufacturing order form to the matching master data or
 * document form. OnMatrixLinkPressedBefore tests the pressed item and column against a series of
 * independent conditions, so one press can pass through several blocks in turn. Most branches find
 * a code in the grid data table, in the form's DB data source or in a manufacturing order object
 * loaded from the form, then open a form through FormOpener. Most branches that open a form
 * themselves then call SetBubbleEvent(false), so the default link behaviour does not also run.
 * Matrix rows arrive 1-based and are shifted down by one before data lines are read, while grid
 * rows are mapped through GetDataTableRowIndex.
 */
using CylaLia.Core;
using CylaLia.Core.Common;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.ApplyQueries;
using CylaLia.Core.DI.Database.ObjectsQueryFilters;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Navigation;
using CylaLia.Core.UI.Settings;
using CylaLia.Core.UI.UDO;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.UDO;
using CylaLia.ProcessForce.API.DataExchanger;
using CylaLia.ProcessForce.API.DBObject;
using CylaLia.ProcessForce.API.Documents.DistributionRule;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.OperationTransition;
using CylaLia.ProcessForce.API.Documents.OperationTransition.Validation;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.SalesOrder;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Documents.Shift;
using CylaLia.ProcessForce.API.Documents.TimeEntry;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.API.Scheduling.Basic.Interfaces;
using CylaLia.ProcessForce.API.Tools;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.Tools.OperationUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UserDefinedFields;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.BaseMenu;
using CylaLia.ProcessForce.DataModels;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Navigation;
using CylaLia.ProcessForce.Navigation.Options;
using CylaLia.ProcessForce.UI.Addons;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using SAPbouiCOM;
using System;
using System.Data;
using System.Net.Http;
using Column = SAPbouiCOM.Column;
using Job = CylaLia.ProcessForce.Models.Job;
using Localization = CylaLia.ProcessForce.Globalization.Localization;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Handles a link press in a matrix or grid cell. The blocks are not mutually exclusive: a
        /// "Documents"/"oprEnCol" press on the standard form passes through the block that rebinds
        /// the linked button and then through the later block that may open a goods issue form.
        /// Exceptions from blocks without their own try reach the outer catch and are rethrown.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form and the pressed item are resolved once up front. The item is used
                // further down to decide whether the generic grid handling applies.
                var form = itemEvent.CurrentForm;
                var item = form.Items.Item(itemEvent.ItemUID);

                // The three OcrCodeDS branches differ only in the matrix passed and the object
                // name of its line table. These let the distribution rule form find the row it
                // edits. Row is passed as the 1-based matrix row.
                if (itemEvent.ItemUID.Equals(BoConstantString.ManufacturingOrderItemsMatrix) && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    {
                        // Fetched again by FormUID from the application and handed over together
                        // with the unique ID of the form.
                        var currentForm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.ManufacturingOrders,
                            BoConstantString.ManufacturingOrderItemsMatrix,
                            itemEvent.Row,
                            currentForm,
                            form.UniqueID,
                            Objects.ManufacturingOrders.ToString()
                            );
                        // Stopped so the client does not follow its own link for the distribution
                        // rule column once the custom form has been dispatched.
                        SetBubbleEvent(false);
                    }
                }
                else if (itemEvent.ItemUID.Equals(BoConstantString.ManufacturingOrderCoProductsMatrix) && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    {
                        var currentForm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.ManufacturingOrders,
                            BoConstantString.ManufacturingOrderCoProductsMatrix,
                            itemEvent.Row,
                            currentForm,
                            form.UniqueID,
                            Objects.ManufacturingOrdersCoProducts.ToString()
                            );
                        SetBubbleEvent(false);
                    }
                }
                else if (itemEvent.ItemUID.Equals(BoConstantString.ManufacturingOrderScrapsMatrix) && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    {
                        var currentForm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.ManufacturingOrders,
                            BoConstantString.ManufacturingOrderScrapsMatrix,
                            itemEvent.Row,
                            currentForm,
                            form.UniqueID,
                            Objects.ManufacturingOrdersScraps.ToString()
                            );
                        SetBubbleEvent(false);
                    }
                }

                // Work-center link in the operation properties grid. The generic grid block
                // further down also sees this press but has no case for U_WordCode, so nothing
                // else opens.
                if (itemEvent.ItemUID == BoConstantString.ManufacturingOrderOperationPropertiesGrid && itemEvent.ColUID == "U_WordCode")
                {
                    var grid = form.Items.Item(BoConstantString.ManufacturingOrderOperationPropertiesGrid).Specific as Grid;
                    // The visible grid row can differ from the data table row when the grid is
                    // sorted or collapsed, so the index is mapped before any value is read.
                    var index = grid.GetDataTableRowIndex(itemEvent.Row);
                    // GetCodeFor turns the U_WordCode value shown in the grid into the Code of the
                    // matching record in the named table. The master data form is opened by that
                    // key.
                    string workCenter = this.GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", index));
                    FormOpener.OpenMasterDataForm(CT_MasterDataForms.WorkCenters, workCenter, ObjectTypes.MD_WorkCenter, false);

                    SetBubbleEvent(false);
                }


                // Same lookup as for the operation properties grid, applied to the resource
                // properties grid.
                if (itemEvent.ItemUID == BoConstantString.ManufacturingOrderResourcePropertiesGrid && itemEvent.ColUID == "U_WordCode")
                {
                    var grid = form.Items.Item(BoConstantString.ManufacturingOrderResourcePropertiesGrid).Specific as Grid;
                    var rowNumber = grid.GetDataTableRowIndex(itemEvent.Row);
                    string workCenter = this.GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", rowNumber));
                    FormOpener.OpenMasterDataForm(CT_MasterDataForms.WorkCenters, workCenter, ObjectTypes.MD_WorkCenter, false);

                    SetBubbleEvent(false);
                }


                // On the standard manufacturing order form, the linked button of the entry column
                // is retargeted for each press, based on the type combo in the same row.
                if (itemEvent.FormTypeEx == CT_MasterDataForms.ManufacturingOrders && itemEvent.ItemUID == "Documents" && itemEvent.ColUID == "oprEnCol")
                {
                    var s = itemEvent.CurrentForm;
                    Matrix m = (Matrix)s.Items.Item("Documents").Specific;
                    var column = m.Columns.Item("oprEnCol");
                    var selTp = ((ComboBox)m.GetCellSpecific("oprTpCol", itemEvent.Row)).Value;
                    // Type "59" binds the link to goods receipt and "60" to goods issue. Any other
                    // type leaves the column's linked object unchanged. The bubble is not stopped
                    // here, so the default link handling runs with the button as set.
                    if (selTp == "59")
                    {
                        LinkedButton oLink = (LinkedButton)column.ExtendedObject;
                        oLink.LinkedObject = BoLinkedObject.lf_GoodsReceipt;
                        oLink.LinkedObjectType = "59";
                    }
                    else if(selTp=="60")
                    {
                        LinkedButton oLink = (LinkedButton)column.ExtendedObject;
                        oLink.LinkedObject = BoLinkedObject.lf_GoodsIssue;
                        oLink.LinkedObjectType = "60";
                    }

                }
                else if (itemEvent.FormTypeEx.Equals(DORBEFEN_MasterdataDefinitions.ManufacturingOrders) && itemEvent.ItemUID.Equals("Documents") && itemEvent.ColUID.Equals("itemCdCol"))
                {
                    // An empty manufacturing order object is created, filled only from the
                    // "Documents" matrix and positioned on the pressed line, so Row 3 becomes line
                    // index 2.
                    var mo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrders) as IManufacturingOrder;
                    (mo as UIUDOBean).LoadFromForm(form, "Documents");
                    mo.Documents.SetCurrentLine(itemEvent.Row - 1);
                    var itemCode = mo.Documents.U_ItemCode;

                    // Existence is checked with an empty revision, while the BOM code below is
                    // taken for the item's default revision.
                    var hasBOM = ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemCode, string.Empty, false);

                    // When no BOM exists the bubble stays on, so the default link for the item
                    // code still runs.
                    if (hasBOM)
                    {
                        string bomCode = ItemUtils.Technology.GetBomCode(string.Empty, itemCode, ItemUtils.ItemDetails.GetDefaultRevision(string.Empty, itemCode).Code);
                        FormOpener.OpenMasterDataForm(CT_MasterDataForms.BillOfMaterials, bomCode, ObjectTypes.BillOfMaterials, false);
                        SetBubbleEvent(false);
                    }
                }

                // Generic handling for any grid on the form. It is keyed only by column UID, so
                // one case serves every grid that has that column.
                if (item.Type == BoFormItemTypes.it_GRID)
                {
                    var grid = item.Specific as Grid;

                    // Every case below reads its value from the data table at this mapped index,
                    // not at the visible row.
                    var index = grid.GetDataTableRowIndex(itemEvent.Row);

                    switch (itemEvent.ColUID)
                    {
                        
                        case ("U_MachineCode"):
                            {
                                string name = grid.DataTable.GetValue("U_MachineCode", index);
                                // An empty machine code opens nothing, but the bubble is still
                                // stopped below, so the press then has no effect.
                                if (!string.IsNullOrEmpty(name))
                                {
                                    var code = ItemUtils.Technology.GetResourceCode(string.Empty, name);
                                    FormOpener.OpenMasterDataForm(CT_MasterDataForms.Resources, code, ObjectTypes.MD_Resource, false);
                                }

                                SetBubbleEvent(false);
                                break;
                            }
                        case ("U_RscCode"):
                        case ("RresourceName"):
                            {
                                // The code column and the name column both read U_RscCode, so a
                                // press on either opens the same resource.
                                string name = grid.DataTable.GetValue("U_RscCode", index);
                                var code = ItemUtils.Technology.GetResourceCode(string.Empty, name);
                                if (!string.IsNullOrEmpty(code))
                                {
                                    // After the resource form opens, a resource object is loaded
                                    // from that form's data. Its "cyccap" item is enabled only
                                    // when U_HasCycles is Yes and disabled otherwise.
                                    var openedResourceForm = FormOpener.OpenMasterDataForm(CT_MasterDataForms.Resources, code, ObjectTypes.MD_Resource, false);
                                    var rsc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MD_Resource) as IResource;
                                    (rsc as UIUDOBean).LoadFromForm(openedResourceForm);
                                    var cylceItem = openedResourceForm.Items.Item("cyccap");
                                    if (rsc.U_HasCycles == YesNoType.Yes)
                                        cylceItem.Enabled = true;
                                    else
                                        cylceItem.Enabled = false;
                                }

                                SetBubbleEvent(false);
                                break;
                            }
                        case ("U_PrpCode"):
                        case ("PrpName"):
                            {
                                // The form, object type and code lookup depend on which properties
                                // grid was pressed. For a grid matching none of the three, code
                                // stays empty and nothing opens, but the bubble is still stopped.
                                string name = grid.DataTable.GetValue("U_PrpCode", index);
                                string formUID = "";
                                var code = string.Empty;
                                // Default used only when no grid condition below matches. In that
                                // case code stays empty and the value is never passed on.
                                var objType = ObjectTypes.MD_Resource;
                                if (itemEvent.ItemUID == BoConstantString.ManufacturingOrderResourcePropertiesGrid)
                                {
                                    formUID = CT_MasterDataForms.ResourcePropertiesGroups;
                                    objType = ObjectTypes.IResourceProperty;
                                    code = ItemUtils.Technology.GetResourcePropertyCode(string.Empty, name);

                                }
                                if (itemEvent.ItemUID == BoConstantString.ManufacturingOrderOperationPropertiesGrid)
                                {
                                    code = ItemUtils.Technology.GetOperationPropertyCode(string.Empty, name);
                                    formUID = CT_MasterDataForms.OperationPropertiesGroup;
                                    objType = ObjectTypes.IOperationProperty;
                                }
                                if (itemEvent.ItemUID == BoConstantString.ManufacturingOrderInputsAndOutputsPropertiesGrid)
                                {
                                    formUID = CT_MasterDataForms.InputOutputPropertiesGroups;
                                    objType = ObjectTypes.IIOProperty;
                                    code = ItemUtils.Technology.GetIOPropertyCode(string.Empty, name);
                                }


                                if (!string.IsNullOrEmpty(code))
                                    FormOpener.OpenMasterDataForm(formUID, code, objType, false);
                                SetBubbleEvent(false);
                                break;
                            }
                        case "ItemName":
                            {
                                (grid.Columns.Item("U_ItemCode") as EditTextColumn).PressLink(itemEvent.Row);
                                SetBubbleEvent(false);
                                break;
                            }
                        case ("U_OprCode"):
                        case ("OprName"):
                            {
                                // The operation code and name columns both resolve through
                                // U_OprCode. The code is passed on even if the lookup returns
                                // empty.
                                string name = grid.DataTable.GetValue("U_OprCode", index);
                                var code = ItemUtils.Technology.GetOperationCode(string.Empty, name);
                                FormOpener.OpenMasterDataForm(CT_MasterDataForms.Operations, code, ObjectTypes.Objects, false);
                                SetBubbleEvent(false);
                                break;
                            }
                    }
                }


                // The "Operation" matrix reads its values from the @DORBEFEN_MOR12 data source.
                // Its line offsets are 0-based, hence Row - 1 in every case.
                if (itemEvent.ItemUID == "Operation")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "U_OprCode":
                            {
                                var name = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12").GetValue("U_OprCode", itemEvent.Row - 1).Trim();
                                var code = ItemUtils.Technology.GetOperationCode(string.Empty, name);
                                FormOpener.OpenMasterDataForm(CT_MasterDataForms.Operations, code, ObjectTypes.Objects, false);
                                SetBubbleEvent(false);
                                break;
                            }
                        case "OprProtCol":
                            {
                                try
                                {
                                    var name = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12").GetValue("U_TestProtocolNo", itemEvent.Row - 1).Trim();
                                    // Finds the Code of the @DORBEFEN_OTCL record matching the
                                    // test protocol number held in the row. With no match, nothing
                                    // opens.
                                    var code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", name);
                                    if (!string.IsNullOrEmpty(code))
                                        FormOpener.OpenMasterDataForm(CT_MasterDataForms.OperationTestProtocol, code, ObjectTypes.TestProtocol, false);
                                    SetBubbleEvent(false);
                                }
                                catch (Exception ex)
                                {
                                    // The error is shown in the status bar and not rethrown. If
                                    // the failure happens before SetBubbleEvent(false), the
                                    // default link still runs.
                                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                }

                                break;
                            }
                        case "OprQCTest":
                        case "OprQCStat":
                            {
                                try
                                {
                                    // The QC test and QC status columns both open the test
                                    // execution document whose doc entry is stored in the row. An
                                    // empty value opens nothing.
                                    var docNo = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12").GetValue("U_QCTestDocEntry", itemEvent.Row - 1).Trim();
                                    if (!string.IsNullOrEmpty(docNo))
                                        FormOpener.OpenDocumentForm(CT_UserDocumentForms.TestExecution, docNo, ObjectTypes.QualityControl);
                                    SetBubbleEvent(false);
                                }
                                catch (Exception ex)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                }
                                break;
                            }
                    }
                }



                // In the time entry column, U_TimeEntry holds the doc entry to open, and
                // U_AdjustEntry decides which of the two time forms opens it.
                if (itemEvent.ItemUID == "Documents" && itemEvent.ColUID == "TReTCol")
                {
                    var mo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrders) as IManufacturingOrder;
                    (mo as UIUDOBean).LoadFromForm(form, "Documents");
                    mo.Documents.SetCurrentLine(itemEvent.Row - 1);

                    var timeEntriesDocEntry = mo.Documents.U_TimeEntry;
                    // Any non-zero U_AdjustEntry selects the time adjustment entry form, not only
                    // a value of one.
                    if (mo.Documents.U_AdjustEntry != 0)
                    {
                        FormOpener.OpenDocumentForm(CT_UserDocumentForms.TimeAdjustmentEntry, timeEntriesDocEntry.ToString(), ObjectTypes.TimeAdjustmentEntry);
                    }
                    else
                    {
                        FormOpener.OpenDocumentForm(CT_UserDocumentForms.TimeEntry, timeEntriesDocEntry.ToString(), ObjectTypes.TimeEntry);
                    }
                    SetBubbleEvent(false);
                }



                // The row's type and doc number are read straight from the matrix cells. The two
                // type codes with their own forms are opened here. Any other type is written into
                // the column's linked button, and the bubble, still on, lets the default link open
                // that object type.
                if (itemEvent.ItemUID == "Documents" && itemEvent.ColUID == "oprEnCol")
                {
                    Matrix m = (Matrix)form.Items.Item(itemEvent.ItemUID).Specific;
                    var objType = m.GetCellSpecific("oprTpCol", itemEvent.Row).Value.Trim();
                    string docNo = ((EditText)m.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value.Trim();

                    // A known type and a non-empty doc number are both needed. A known type with
                    // an empty number falls to the else branch and only sets the linked object
                    // type.
                    if (objType == "999000002" && !String.IsNullOrEmpty(docNo))
                    {
                        FormOpener.OpenDocumentForm(CT_UserDocumentForms.GoodsIssue, docNo, ObjectTypes.GoodsIssueDocument);
                        SetBubbleEvent(false);
                    }
                    else if (objType == "999000003" && !String.IsNullOrEmpty(docNo))
                    {
                        FormOpener.OpenDocumentForm(CT_UserDocumentForms.GoodsIssueForReceipt, docNo, ObjectTypes.GoodsReceiptDocument);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        var col = (m.Columns.Item(itemEvent.ColUID).ExtendedObject as LinkedButton);
                        col.LinkedObjectType = objType;
                    }
                }

                // In the picking entry column, type "999000003" opens the receipt variant of the
                // goods issue form. Any other value, including empty, opens the plain goods issue
                // form, and the number is passed even when empty.
                if (itemEvent.ItemUID == "Documents" && itemEvent.ColUID == "PiECol")
                {
                    Matrix m = (Matrix)form.Items.Item(itemEvent.ItemUID).Specific;

                    var currentEdit = (EditText)m.GetCellSpecific(itemEvent.ColUID, itemEvent.Row);
                    var currentType = (ComboBox)m.GetCellSpecific("pickTpCol", itemEvent.Row);
                    string docNo = currentEdit.Value;

                    if (currentType.Value == "999000003")
                        FormOpener.OpenDocumentForm(CT_UserDocumentForms.GoodsIssueForReceipt, docNo, ObjectTypes.GoodsReceiptDocument);
                    else
                        FormOpener.OpenDocumentForm(CT_UserDocumentForms.GoodsIssue, docNo, ObjectTypes.GoodsIssueDocument);

                    SetBubbleEvent(false);
                }





                // From here the press is handled through a manufacturing order object loaded from
                // the whole form. This load happens on every press, whichever item was pressed.
                var FieldID = itemEvent.ItemUID;
                var colUid = itemEvent.ColUID;
                var rowIndex = itemEvent.Row;

                // mja is filled from all of the form's data, so its Items, Coproducts, Scraps and
                // Phantoms line collections can be positioned on the pressed row.
                var mja = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrders) as IManufacturingOrder;
                (mja as UIUDOBean).LoadFromForm(form);


                // The four line matrices share one pattern. col_1 opens the bill of materials for
                // the line's item and revision when one exists, and the item master data
                // otherwise. col_3 opens item details and leaves the bubble on, so the default
                // handling still follows.
                if (FieldID.Equals(BoConstantString.ManufacturingOrderItemsMatrix))
                {
                    mja.Items.SetCurrentLine(--rowIndex);
                    var itm = mja.Items.U_ItemCode;
                    var rev = mja.Items.U_Revision;
                    if (colUid.Equals("col_1"))
                    {
                        if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, itm, rev, false))
                        {
                            FormOpener.OpenBillOfMaterials(itm, rev);
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            FormOpener.OpanItemMasterData(itm);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (colUid.Equals("col_3"))
                    {
                        FormOpener.OpenItemDetails(itm);
                    }
                }
                else if (FieldID.Equals(BoConstantString.ManufacturingOrderCoProductsMatrix))
                {
                    // Same row shift as for the items matrix, applied to the co-product lines.
                    mja.Coproducts.SetCurrentLine(--rowIndex);
                    var itm = mja.Coproducts.U_ItemCode;
                    var rev = mja.Coproducts.U_Revision;
                    if (colUid.Equals("col_1"))
                    {
                        if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, itm, rev, false))
                        {
                            FormOpener.OpenBillOfMaterials(itm, rev);
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            FormOpener.OpanItemMasterData(itm);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (colUid.Equals("col_3"))
                    {
                        FormOpener.OpenItemDetails(itm);
                    }
                }
                else if (FieldID.Equals(BoConstantString.ManufacturingOrderScrapsMatrix))
                {
                    // Same row shift, applied to the scrap lines.
                    mja.Scraps.SetCurrentLine(--rowIndex);
                    var itm = mja.Scraps.U_ItemCode;
                    var rev = mja.Scraps.U_Revision;
                    if (colUid.Equals("col_1"))
                    {
                        if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, itm, rev, false))
                        {
                            FormOpener.OpenBillOfMaterials(itm, rev);
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            FormOpener.OpanItemMasterData(itm);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (colUid.Equals("col_3"))
                    {
                        FormOpener.OpenItemDetails(itm);

                    }
                }
                else if (FieldID.Equals(BoConstantString.ManufacturingOrderPhantomsMatrix))
                {
                    // Same row shift, applied to the phantom lines.
                    mja.Phantoms.SetCurrentLine(--rowIndex);
                    var itm = mja.Phantoms.U_ItemCode;
                    var rev = mja.Phantoms.U_Revision;
                    if (colUid.Equals("col_1"))
                    {
                        if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, itm, rev, false))
                        {
                            FormOpener.OpenBillOfMaterials(itm, rev);
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            FormOpener.OpanItemMasterData(itm);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (colUid.Equals("col_3"))
                    {
                        FormOpener.OpenItemDetails(itm);
                    }
                }

                // In the sales order number column, the order's doc entry is read from the loaded
                // object and opened in the standard sales order form.
                if (itemEvent.ItemUID == BoConstantString.ManufacturingOrderSalesOrdersMatrix
                                        && itemEvent.ColUID == "docNoCol")
                {
                    // The finally stops the bubble whether or not the lookup or the form opening
                    // succeeds, so the default link never follows for this column.
                    try
                    {
                        var mo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrders) as IManufacturingOrder;
                        (mo as UIUDOBean).LoadFromForm(form);
                        mo.SalesOrders.SetCurrentLine(itemEvent.Row - 1);
                        var docEntry = mo.SalesOrders.U_DocEntry;
                        // A doc entry of zero or less, as on an empty line, opens nothing.
                        if (docEntry > 0)
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Order, "", docEntry.ToString());
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally { SetBubbleEvent(false); }
                }
            }
            catch (Exception ex)
            {

                // Rethrows with the original stack, so failures outside the inner try blocks reach
                // the caller unchanged.
                throw;
            }
        }

    }
}
