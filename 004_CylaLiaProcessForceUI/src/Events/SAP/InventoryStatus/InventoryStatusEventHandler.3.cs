/*
 * Handles SAP Business One item events for form type "154" and keeps resource flags stored under
 * key "139" in FormDataHolder. Closing the form, or clicking item "1", resets the "atp" and
 * "atpqty" flags to false. Pressing item "12" reads those flags to choose which bill-of-materials
 * form to open instead of the default action. Link presses in matrix "CustomMtx" are cancelled and
 * rerouted to another matrix, a document form or the warehouses form. Changing combo "540000059"
 * or pressing "10000055" reloads ControlReplaceManager for the form.
 */
using CylaLia.ProcessForce.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.LicenseModel;
using CylaLia.ProcessForce.Models;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using Matrix = SAPbouiCOM.Matrix;
using PostSharp.Patterns.Diagnostics;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    [EnableEvent("154")]
    internal class InventoryStatusEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Both flags are reset after the form closes, so a later press of item "12" reads atp and
        /// atpqty as false rather than as left over from this session.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // FORM CLOSE AFTER
            try
            {
                FormDataHolder.SetResource("139", "atp", false);
                FormDataHolder.SetResource("139", "atpqty", false);
            }
            catch
            {
                // The bare throw rethrows with the original stack, so this catch leaves the
                // exception unchanged.
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a click on item "1" of form type "154" triggers the reset, and it runs
                // before the default click handling.
                if (itemEvent.FormTypeEx.Equals("154") && (itemEvent.ItemUID.Equals(("1"))))
                {
                    FormDataHolder.SetResource("139", "atp", false);
                    FormDataHolder.SetResource("139", "atpqty", false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // After this combo changes, the replaced controls are loaded again for the current
                // form. The form COM reference is released in finally even if Load throws.
                if (itemEvent.ItemUID == "540000059")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        ControlReplaceManager.Load(form);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "CustomMtx")
                {

                    // The single | evaluates both comparisons, but with plain string equality the
                    // result is the same as ||.
                    if (itemEvent.ColUID == "MorNo" | itemEvent.ColUID == "10000001")
                    {
                        // Each COM object in the chain is held in its own variable so the finally
                        // block can release all of them.
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        SAPbouiCOM.Items myItems = form.Items;
                        SAPbouiCOM.DataSource myDataSource = form.DataSources;
                        SAPbouiCOM.DataTables myDataTables = myDataSource.DataTables;
                        SAPbouiCOM.DataTable myDTable = myDataTables.Item("Data");
                        try
                        {
                            // Freezing stops redraws while items are hidden and shown. The finally
                            // block always unfreezes the form.
                            form.Freeze(true);
                            // Cancelling the bubble here, before the inner try, means the default
                            // link action stays suppressed even when the rerouted action fails or
                            // opens nothing.
                            SetBubbleEvent(false);

                            try
                            {
                                if (itemEvent.ColUID == ("10000001"))
                                {
                                    // For column "10000001", CustomMtx is hidden and matrix
                                    // "10000054" is shown so a linked click can be simulated on
                                    // the same row. The inner finally then restores the original
                                    // visibility.
                                    var links = myItems.Item("10000054");
                                    var matrixItem = myItems.Item("CustomMtx");
                                    matrixItem.Visible = false;
                                    links.Visible = true;
                                    try
                                    {
                                        (links.Specific as Matrix).Columns.Item("10000001").Cells.Item(itemEvent.Row).Click(SAPbouiCOM.BoCellClickType.ct_Linked);
                                    }
                                    finally
                                    {
                                        links.Visible = false;
                                        matrixItem.Visible = true;
                                    }
                                }
                                else
                                {
                                    // Matrix rows are 1-based and data table rows are 0-based, so
                                    // pressing row 3 reads data table row 2.
                                    var MorId = myDTable.GetValue("MorId", itemEvent.Row - 1).ToString();
                                    // An empty MorId opens nothing, but the default link action is
                                    // still cancelled.
                                    if (!string.IsNullOrEmpty(MorId))
                                    {
                                        FormOpener.OpenDocumentForm("DORBEFEN_6", MorId, ObjectTypes.MaterialRequirement);
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // The error is shown on the status bar and not rethrown. The outer
                                // finally still unfreezes the form and releases the COM objects.
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            // Objects are released in reverse order of acquisition, with the form
                            // last.
                            Memory.ReleaseComObject(myDTable);
                            Memory.ReleaseComObject(myDataTables);
                            Memory.ReleaseComObject(myDataSource);
                            Memory.ReleaseComObject(myItems);
                            Memory.ReleaseComObject(form);
                        }
                    }

                    // This is a separate if rather than an else, but ColUID holds one value, so at
                    // most one of the two blocks runs. This path does not freeze the form.
                    if (itemEvent.ColUID == "1810000029")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        SAPbouiCOM.DataSource myDataSource = form.DataSources;
                        SAPbouiCOM.DataTables myDataTables = myDataSource.DataTables;
                        SAPbouiCOM.DataTable myDTable = myDataTables.Item("Data");

                        try
                        {
                            SetBubbleEvent(false);

                            try
                            {
                                // The same Row - 1 mapping is used to read the cell in column
                                // "1810000029" of the "Data" table.
                                string WarehouseCode = myDTable.GetValue("1810000029", itemEvent.Row - 1).ToString();
                                // The cell value is passed to a query on OWHS, and the returned
                                // string is used as the key for the warehouses form.
                                string WarehouseID = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "OWHS", "WhsCode", "WhsName", WarehouseCode);
                                // If the query returns nothing, no form opens and the default
                                // action stays cancelled.
                                if (!string.IsNullOrEmpty(WarehouseID))
                                {
                                    ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Warehouses, "", WarehouseID.ToString());
                                }

                            }
                            catch (Exception ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(myDTable);
                            Memory.ReleaseComObject(myDataTables);
                            Memory.ReleaseComObject(myDataSource);
                            Memory.ReleaseComObject(form);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // For item "12", the flags under "139" choose one of three branches. atpqty is
                // tested first, so it wins when both flags are true.
                if ((itemEvent.ItemUID.Equals("12")))
                {
                    var atpObject = FormDataHolder.GetResource("139", "atp");
                    var atpQtyObject = FormDataHolder.GetResource("139", "atpqty");

                    // If no bill of materials exists in this branch, nothing opens and the default
                    // action proceeds, because the bubble is cancelled only inside the existence
                    // check.
                    if (atpQtyObject != null && atpQtyObject == true)
                    {
                        var itemCode = FormDataHolder.GetResource("139", "itemCode");
                        var revisionCode = FormDataHolder.GetResource("139", "revisionCode");

                        // bomCode keeps its empty value unless a bill of materials exists.
                        string bomCode = "";

                        if (Technology.BillOfMaterialExists("", itemCode, revisionCode))
                        {
                            // An empty revision is replaced by the item's default revision code
                            // before the BOM code is looked up.
                            if (string.IsNullOrEmpty(revisionCode))
                            {
                                bomCode = Technology.GetBomCode("", itemCode, ItemDetails.GetDefaultRevision("", itemCode).Code);
                            }
                            else
                            {
                                bomCode = Technology.GetBomCode("", itemCode, revisionCode);
                            }
                            // The BOM form opens first, and the event is cancelled only after that
                            // call returns.
                            FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.ItemCode, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (atpObject == null || atpObject == false)
                    {
                        var form = itemEvent.CurrentForm;
                        var formItems = form.Items;
                        var codeItem = formItems.Item("5");
                        try
                        {
                            string itemCode = (codeItem.Specific as SAPbouiCOM.EditText).Value;
                            var bomRevision = FormDataHolder.GetResource(form.UniqueID, "revision");

                            if (Technology.BillOfMaterialExists("", itemCode, bomRevision))
                            {
                                string bomCode;
                                // The revision rule is the same as in the atpqty branch: an empty
                                // revision falls back to the item's default revision.
                                if (string.IsNullOrEmpty(bomRevision))
                                {
                                    bomCode = Technology.GetBomCode("", itemCode, ItemDetails.GetDefaultRevision("", itemCode).Code);
                                }
                                else
                                {
                                    bomCode = Technology.GetBomCode("", itemCode, bomRevision);
                                }
                                FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.ItemCode, false);

                                SetBubbleEvent(false);
                            }
                        }
                        finally
                        {
                            // The field, the item collection and the form are released whether or
                            // not a BOM form was opened.
                            Memory.ReleaseComObject(codeItem);
                            Memory.ReleaseComObject(formItems);
                            Memory.ReleaseComObject(form);
                        }
                    }
                    else if (atpObject == true)
                    {
                        var itemCode = FormDataHolder.GetResource("139", "itemCode");
                        var revisionCode = FormDataHolder.GetResource("139", "revisionCode");

                        // For a missing or empty revision, existence is checked with that empty
                        // value, and the default revision is fetched only when a bill of materials
                        // is found.
                        if (revisionCode == null || string.IsNullOrEmpty(revisionCode))
                        {
                            if (Technology.BillOfMaterialExists("", itemCode, revisionCode))
                            {
                                revisionCode = ItemDetails.GetDefaultRevision("", itemCode).Code;
                                FormOpener.OpenBillOfMaterials(itemCode, revisionCode);
                                SetBubbleEvent(false);
                            }
                        }
                        else if (Technology.BillOfMaterialExists("", itemCode, revisionCode))
                        {
                            FormOpener.OpenBillOfMaterials(itemCode, revisionCode);
                            SetBubbleEvent(false);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Pressing item "10000055" reloads the replaced controls after the default press
                // handling has run, and the form reference is released afterwards.
                if (itemEvent.ItemUID == "10000055")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        ControlReplaceManager.Load(form);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The handler accepts an event only when its FormTypeEx is exactly "154"; every other form
        /// type returns false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "154";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
