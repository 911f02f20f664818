/*
 * Handles item events on forms of type "154" and shares state with form type "139" through
 * FormDataHolder resources. Closing the form or clicking item "1" resets the "atp" and "atpqty"
 * flags. Pressing item "12" reads those flags to choose where the item code and revision come from
 * before opening a bill of materials. Link presses in "CustomMtx" open a manufacturing order, a
 * warehouse, or the link of a hidden native matrix. Each COM object taken from the form is
 * released in a finally block, children before the form itself.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.UI;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using FormOpener = CylaLia.ProcessForce.API.UI.FormOpener;
using CylaLia.ProcessForce.UI.Core.Logging;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    /// <summary>
    /// The same form type string is tested again in HandleEvent, so both must be changed together.
    /// </summary>
    [EnableEvent("154")]
    class InventoryStatusEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Resetting both flags to false means that a later press of item "12" reads the item code
        /// from field "5" of the form itself, unless the flags are set again under "139".
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormDataHolder.SetResource("139", "atp", false);
                FormDataHolder.SetResource("139", "atpqty", false);
            }
            catch
            {
                throw;
            }
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The FormTypeEx test repeats HandleEvent. The reset runs before the click is
                // processed, so the flags are already cleared whether or not the form then closes.
                if (itemEvent.FormTypeEx.Equals("154") && itemEvent.ItemUID.Equals("1"))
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
                // Changing combo "540000059" reloads the replaced controls for the form. The form
                // reference is released even if Load throws.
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
            catch
            {
                throw;
            }
        }
        
        
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the link arrows of "CustomMtx" are handled here. Every handled column sets
                // the bubble event to false, so the default link action does not run for them.
                if (itemEvent.ItemUID == "CustomMtx")
                {
                    
                    if (itemEvent.ColUID == "MorNo" || itemEvent.ColUID == "10000001")
                    {
                        var form = itemEvent.CurrentForm;
                        var items = form.Items;
                        var ds = form.DataSources;
                        var dt = ds.DataTables;
                        var dtData = dt.Item("Data");
                        try
                        {
                            // The form is frozen before matrix visibility is swapped, and it is
                            // unfrozen in the finally block even if the swap or the click fails.
                            form.Freeze(true);
                            base.SetBubbleEvent(false);
                            try
                            {
                                if (itemEvent.ColUID == "10000001")
                                {
                                    // The native matrix "10000054" is shown briefly so that its
                                    // own linked-cell click can run on the same row number. This
                                    // relies on its rows lining up with the rows of "CustomMtx".
                                    // The finally block hides it again and restores the custom
                                    // matrix.
                                    var wlItem = items.Item("10000054");
                                    var cust = items.Item("CustomMtx");
                                    cust.Visible = false;
                                    wlItem.Visible = true;
                                    try
                                    {
                                        (wlItem.Specific as Matrix).Columns.Item("10000001").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked, 0);
                                    }
                                    finally
                                    {
                                        wlItem.Visible = false;
                                        cust.Visible = true;
                                    }
                                }
                                else
                                {
                                    // DataTable rows are zero-based while matrix rows start at 1.
                                    // For example, matrix row 3 reads table row 2.
                                    var mor = dtData.GetValue("MorId", itemEvent.Row - 1).ToString();
                                    if (!string.IsNullOrEmpty(mor))
                                    {
                                        // An empty MorId means the row has no order, so nothing is
                                        // opened.
                                        FormOpener.OpenDocumentForm("DORBEFEN_6", mor, ObjectTypes.ManufacturingOrder);
                                    }
                                }
                            }
                            catch { }
                        }
                        finally
                        {
                            // The data table, the collections and then the form are released in
                            // the reverse order of how they were obtained.
                            form.Freeze(false);
                            Memory.ReleaseComObject(dtData);
                            Memory.ReleaseComObject(dt);
                            Memory.ReleaseComObject(ds);
                            Memory.ReleaseComObject(items);
                            Memory.ReleaseComObject(form);
                        }
                    }
                    else if (itemEvent.ColUID == "1810000029")
                    {
                        var form = itemEvent.CurrentForm;
                        var ds = form.DataSources;
                        var dt = ds.DataTables;
                        var dtData = dt.Item("Data");
                        try
                        {
                            // No freeze is needed here because no item visibility changes.
                            base.SetBubbleEvent(false);
                            try
                            {
                                // The cell value is passed to a lookup on OWHS along with the
                                // WhsCode and WhsName columns. Only a non-empty result opens the
                                // warehouse form.
                                string whsCode = dtData.GetValue("1810000029", itemEvent.Row - 1).ToString();
                                var code = QueryManager.ExecuteSimpleQuery<string>("", "OWHS", "WhsCode", "WhsName", whsCode);
                                if (!string.IsNullOrEmpty(code))
                                {
                                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Warehouses, "", code);
                                }
                            }
                            catch { }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dtData);
                            Memory.ReleaseComObject(dt);
                            Memory.ReleaseComObject(ds);
                            Memory.ReleaseComObject(form);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Pressing item "12" can open a bill of materials in place of the default action. The
        /// flags stored under "139" decide the branch, and "atpqty" is checked before "atp".
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (itemEvent.ItemUID.Equals("12"))
                {
                    dynamic atp = FormDataHolder.GetResource("139", "atp");
                    dynamic atpq = FormDataHolder.GetResource("139", "atpqty");
                    // When "atpqty" is true, the item code and revision stored under "139" are
                    // used. "atp" is not consulted in this case. The stored revision is passed to
                    // OpenBillOfMaterials as is, even when it is empty.
                    if (atpq != null && atpq == true)
                    {
                        dynamic itemCode = FormDataHolder.GetResource("139", "itemCode");
                        dynamic rev = FormDataHolder.GetResource("139", "revisionCode");
                        if ((Technology.BillOfMaterialExists("", itemCode, rev)))
                        {
                            if (string.IsNullOrEmpty(rev))
                            {
                                Technology.GetBomCode("", itemCode, ItemDetails.GetDefaultRevision("", itemCode).Code);
                            }
                            else
                            {
                                Technology.GetBomCode("", itemCode, rev);
                            }
                            FormOpener.OpenBillOfMaterials(itemCode, rev);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (atp == null || atp == false)
                    {
                        // This branch runs when "atp" is null or false. The item code comes from
                        // field "5" and the revision from this form's own "revision" resource.
                        // Both are copied before the COM objects are released, so the check after
                        // the finally block uses only plain values.
                        var form = itemEvent.CurrentForm;
                        var items = form.Items;
                        var item5 = items.Item("5");
                        var edit = item5.Specific as EditText;
                        string code;
                        dynamic rev;
                        try
                        {
                            code = edit.Value;
                            rev = FormDataHolder.GetResource(form.UniqueID, "revision");
                        }
                        finally
                        {
                            Memory.ReleaseComObject(edit);
                            Memory.ReleaseComObject(item5);
                            Memory.ReleaseComObject(items);
                            Memory.ReleaseComObject(form);
                        }
                        if ((Technology.BillOfMaterialExists("", code, rev)))
                        {
                            FormOpener.OpenBillOfMaterials(code, rev);
                            SetBubbleEvent(false);
                            // Returning after suppression skips the rest of the handler once the
                            // bill of materials has been opened.
                            return;
                        }
                    }
                    else if (atp == true)
                    {
                        dynamic itemCode = FormDataHolder.GetResource("139", "itemCode");
                        dynamic rev = FormDataHolder.GetResource("139", "revisionCode");
                        // When "atp" is true and the stored revision is empty, the item's default
                        // revision replaces it before opening. For example, rev "" becomes
                        // GetDefaultRevision("", itemCode).Code. The existence check, however,
                        // still uses the empty revision.
                        if (rev == null || string.IsNullOrEmpty(rev))
                        {
                            if ((Technology.BillOfMaterialExists("", itemCode, rev)))
                            {
                                rev = ItemDetails.GetDefaultRevision("", itemCode).Code;
                                FormOpener.OpenBillOfMaterials(itemCode, rev);
                                SetBubbleEvent(false);
                            }
                        }
                        else if ((Technology.BillOfMaterialExists("", itemCode, rev)))
                        {
                            FormOpener.OpenBillOfMaterials(itemCode, rev);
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
                // After button "10000055" is pressed, the replaced controls are reloaded in the
                // same way as after the combo change.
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
            catch
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for form type "154". The comparison is exact and
                // case-sensitive.
                return itemEvent.FormTypeEx == "154";
            }
            catch
            {
                throw;
            }
        }

    }
}
