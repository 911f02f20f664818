/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "154"; HandleEvent rejects
 * every other form type. Several handlers share boolean flags and item and revision codes kept in
 * FormDataHolder under the key "139". Closing the form or clicking item "1" clears the atp and
 * atpqty flags. Pressing item "12" reads those flags to choose where the item code and revision
 * come from, and then opens a bill of materials in place of the default action. Link presses on
 * the matrix CustomMtx are sent to the native matrix, an MOR document or the Warehouses form, and
 * combo 540000059 or item 10000055 reload the replaced controls.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    [EnableEvent("154")]
    class InventoryStatusEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Clears both flags when the form closes, so the next press of item 12 takes the branch
        /// that reads the item code from field 5, unless something sets the flags again before
        /// then.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormDataHolder.SetResource("139", "atp", false);
                FormDataHolder.SetResource("139", "atpqty", false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default click on item 1 is not cancelled; the flags are only cleared before
                // it runs.
                if (itemEvent.FormTypeEx.Equals("154") && itemEvent.ItemUID.Equals("1"))
                {
                    FormDataHolder.SetResource("139", "atp", false);
                    FormDataHolder.SetResource("139", "atpqty", false);
                }
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only combo 540000059 triggers the reload, and the form reference is released
                // even if Load throws.
                if (itemEvent.ItemUID == "540000059")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        ControlReplaceManager.Load(form);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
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
                    // Both of these columns read the clicked row's value in column 10000000 as an
                    // integer, but each uses that number differently below.
                    if (itemEvent.ColUID == "MorNo" | itemEvent.ColUID == "10000001")
                    {
                        var form = itemEvent.CurrentForm;
                        var items = form.Items;
                        var dataSources = form.DataSources;
                        var dataTables = dataSources.DataTables;
                        var dataTable = dataTables.Item("Data");
                        try
                        {
                            // Freezing hides the visibility swap below from the user, and
                            // SetBubbleEvent(false) cancels the default link action so that only
                            // the redirected one runs.
                            form.Freeze(true);
                            SetBubbleEvent(false);
                            try
                            {

                                if (itemEvent.ColUID == "10000001")
                                {
                                    // The native matrix 10000054 is shown for a moment so that its
                                    // cell can take the linked click; CustomMtx is hidden
                                    // meanwhile, and both are set back afterwards.
                                    var cell1item = items.Item("10000054");
                                    var customMtx = items.Item("CustomMtx");
                                    customMtx.Visible = false;
                                    cell1item.Visible = true;

                                    var matrix = cell1item.Specific as SAPbouiCOM.Matrix;
                                    var customMatrix = customMtx.Specific as SAPbouiCOM.Matrix;
                                    var morId = customMatrix.Columns.Item("10000000").Cells.Item(itemEvent.Row)
                                        .Specific.Value;
                                    int rowNum = -1;
                                    // The parsed value is used as a row number in the native
                                    // matrix, so a value of 4 clicks the link in column 10000001
                                    // of row 4. A non-numeric value skips the click, but
                                    // visibility is still restored.
                                    if (int.TryParse(morId, out rowNum))
                                        ((SAPbouiCOM.ICell)matrix.Columns.Item("10000001").Cells.Item(rowNum)).Click(
                                            SAPbouiCOM.BoCellClickType.ct_Linked, 0);



                                    cell1item.Visible = false;
                                    customMtx.Visible = true;
                                }
                                else
                                {
                                    var customMatrix = items.Item("CustomMtx").Specific as SAPbouiCOM.Matrix;
                                    var morId = customMatrix.Columns.Item("10000000").Cells.Item(itemEvent.Row)
                                        .Specific.Value;
                                    int dtId = -1;
                                    // Here the value indexes the zero-based data table Data, so a
                                    // value of 4 reads MorId from table row 3. An empty MorId
                                    // opens nothing.
                                    if (int.TryParse(morId, out dtId))
                                    {
                                        var morNo = dataTable.GetValue("MorId", dtId - 1).ToString();
                                        if (!string.IsNullOrEmpty(morNo))
                                            FormOpener.OpenDocumentForm("DORBEFEN_6", morNo, ObjectTypes.Mor);
                                    }

                                }


                            }
                            catch (Exception)
                            {
                            }
                        }
                        finally
                        {
                            // Unfreezing and releasing run even after an error; objects are
                            // released from the data table outward to the form itself.
                            form.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                        }
                    }
                    // This check is separate from the one above. No freeze is needed here because
                    // nothing is shown or hidden.
                    if (itemEvent.ColUID == "1810000029")
                    {
                        var form = itemEvent.CurrentForm;
                        var dataSources = form.DataSources;
                        var dataTables = dataSources.DataTables;
                        var dataTable = dataTables.Item("Data");
                        try
                        {
                            SetBubbleEvent(false);
                            try
                            {
                                // Matrix rows start at 1 and data table rows at 0, so clicking row
                                // 2 reads table row 1.
                                string cell1value = dataTable.GetValue("1810000029", itemEvent.Row - 1).ToString();
                                // The cell value goes with OWHS, WhsCode and WhsName to
                                // ExecuteSimpleQuery, and a non-empty result is used as the key of
                                // the Warehouses form. Errors are ignored, and the default link
                                // stays cancelled.
                                var WhsCode = QueryManager.ExecuteSimpleQuery<string>("", "OWHS", "WhsCode", "WhsName", cell1value);
                                if(!string.IsNullOrEmpty(WhsCode))
                                    ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Warehouses, "", WhsCode);

                            }
                            catch (Exception)
                            {
                                // ignore exception
                            }
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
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
                // Item 12 opens a bill of materials itself when one exists and then cancels the
                // default action. If no BOM exists, the event continues normally.
                if (itemEvent.ItemUID.Equals("12"))
                {
                    var atpObject = FormDataHolder.GetResource("139", "atp");
                    var atpQtyObject = FormDataHolder.GetResource("139" , "atpqty");
                    // atpqty takes priority, so when it is true the atp flag is never looked at.
                    // In that case the item code and revision come from the entries stored under
                    // 139.
                    if (atpQtyObject != null && atpQtyObject == true)
                    {
                        var itemCode = FormDataHolder.GetResource("139", "itemCode");
                        var revision = FormDataHolder.GetResource("139", "revisionCode");
                        if (Technology.BillOfMaterialExists("", itemCode, revision))
                        {
                            string bomCode;
                            if (string.IsNullOrEmpty(revision))
                                bomCode = Technology.GetBomCode("", itemCode, ItemDetails.GetDefaultRevision("", itemCode).Code);
                            else
                                bomCode = Technology.GetBomCode("", itemCode, revision);

                            // The stored revision is passed as it is, even when empty.
                            FormOpener.OpenBillOfMaterials(itemCode, revision);
                            SetBubbleEvent(false);
                            return;
                        }
                    }
                    else if (atpObject == null || atpObject == false)
                    {
                        // With neither flag set, the item code comes from edit text 5 on this
                        // form. The revision comes from this form's own FormDataHolder entry,
                        // keyed by its UniqueID.
                        var form = itemEvent.CurrentForm;
                        var itemCode = (form.Items.Item("5").Specific as SAPbouiCOM.EditText).Value;
                        var revision = FormDataHolder.GetResource(form.UniqueID, "revision");
                        if (Technology.BillOfMaterialExists("", itemCode, revision))
                        {
                            FormOpener.OpenBillOfMaterials(itemCode, revision);
                            SetBubbleEvent(false);
                            return;
                        }

                    }
                    else if (atpObject == true)
                    {
                        // This uses the same stored source as the atpqty branch, but an empty
                        // revision is swapped for the item's default revision before the BOM is
                        // opened.
                        var itemCode = FormDataHolder.GetResource("139", "itemCode");
                        var revision = FormDataHolder.GetResource("139", "revisionCode");
                        if (Technology.BillOfMaterialExists("", itemCode, revision))
                        {
                            if(string.IsNullOrEmpty(revision))
                                revision = ItemDetails.GetDefaultRevision("", itemCode).Code;

                            FormOpener.OpenBillOfMaterials(itemCode, revision);
                            SetBubbleEvent(false);
                            return;

                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            

        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only item 10000055 triggers the reload, and it runs in the after phase, once the
                // press itself has been handled.
                if (itemEvent.ItemUID == "10000055")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        ControlReplaceManager.Load(form);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This is the only filter, so events from any other form type return false.
                return itemEvent.FormTypeEx=="154";
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
