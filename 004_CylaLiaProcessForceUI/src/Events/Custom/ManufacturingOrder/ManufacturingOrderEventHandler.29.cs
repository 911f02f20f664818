/*
 * Handles the "before" item-press and combo-select events of the manufacturing order form,
 * branching on the pressed item's UID. Several branches fill a new manufacturing order object from
 * the form with LoadFromForm, so they work on the form's current values, including unsaved edits.
 * Link buttons open related forms, and attachment buttons find, open or delete the selected
 * attachment line. Some branches cancel the event with SetBubbleEvent(false), while others return
 * and let it continue. Pre-change values such as form mode, MOR status, order status and the
 * issue-type combo value are kept in class fields.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Presses on the attachments matrix are cancelled while isDisplayAttachment is false.
            // AttDspBtn sets the flag to true just before it simulates its own click on a matrix
            // cell, so that click is let through.
            if (itemEvent.ItemUID == "Attchmts" && !isDisplayAttachment)
                base.SetBubbleEvent(false);
            // Item "1" freezes the form and records the mode and MOR status as they are before the
            // press is processed.
            if (itemEvent.ItemUID.Equals("1"))
            {
                form.Freeze(true);
                previousFormMode = form.Mode;
                prevoiusMorStatus = GetMORStatus(form);
            }
            if (itemEvent.ItemUID == "rtgCodLnk")
            {
                // The order is filled from the form, so the item code and revision passed to the
                // BOM technology form are the values currently on screen. The method returns
                // without cancelling the event.
                IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterialsTechnology(manufacturingOrder.U_ItemCode, manufacturingOrder.U_Revision);
                return;
            }
            if (itemEvent.ItemUID == "parMorLnk")
            {
                // Row 0 of the header data source holds the parent order's DocEntry, trimmed
                // before use as the object key. The default press is cancelled after the form is
                // opened.
                string objectKey = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_ParentMorDocEntry", 0).Trim();
                ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", objectKey, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                base.SetBubbleEvent(false);
                return;
            }
            if (itemEvent.ItemUID == "PDclnkButt")
            {
                // The form is fetched again through the application by FormUID, and the press row
                // is passed to the distribution rule dispatcher together with the order's object
                // type.
                var document = base.application.Forms.Item(itemEvent.FormUID);
                UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowHeader(
                    CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrder,
                    itemEvent.Row,
                    document,
                    form.UniqueID,
                    API.Documents.SelectDistributionRule.Objects.ManufacturingOrder.ToString());
                this.SetBubbleEvent(false, "");
                return;
            }
            if (itemEvent.ItemUID == "AttBrwBtn")
            {
                // The browse button first clears isDisplayAttachment, then focuses and
                // double-clicks column 5 at the row equal to the attachment count. With 3
                // attachments, that is matrix row 3.
                IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                (manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                Matrix matrix = (form.Items.Item("Attchmts").Specific as Matrix);
                isDisplayAttachment = false;
                matrix.SetCellFocus(manufacturingOrder.Attachments.Count, 5);
                matrix.Columns.Item(5).Cells.Item(manufacturingOrder.Attachments.Count).Click(BoCellClickType.ct_Double);
                return;
            }
            if (itemEvent.ItemUID == "AttDspBtn")
            {
                IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                (manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                int selectedRow = GetSelectedRow(form, "Attchmts");
                if (selectedRow == -1 || selectedRow - 1 >= manufacturingOrder.Attachments.Count)
                    return;
                manufacturingOrder.Attachments.SetCurrentLine(selectedRow - 1);
                // Only a line with a non-empty U_FullPath is opened. Otherwise the method returns
                // without changing the flag.
                if (string.IsNullOrEmpty(manufacturingOrder.Attachments.U_FullPath))
                    return;
                Matrix matrix = (form.Items.Item("Attchmts").Specific as Matrix);
                // The flag must be set before the simulated click on column 5, so that the check
                // at the top of this method lets the matrix press pass.
                isDisplayAttachment = true;
                matrix.Columns.Item(5).Cells.Item(selectedRow).Click(BoCellClickType.ct_Regular);
                return;
            }
            if (itemEvent.ItemUID == "AttDelBtn")
            {
                try
                {
                    // The finally block unfreezes the form even when loading or deleting throws,
                    // and also after the return.
                    form.Freeze(true);
                    IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                    (manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    int selectedRow = GetSelectedRow(form, "Attchmts");
                    if (selectedRow != -1 && selectedRow - 1 < manufacturingOrder.Attachments.Count)
                    {
                        manufacturingOrder.Attachments.SetCurrentLine(selectedRow - 1);
                        // A line is deleted only when it has an attachment path. The edited object
                        // is then written back to the form, so the matrix loses that row.
                        if (!string.IsNullOrEmpty(manufacturingOrder.Attachments.U_AttPath))
                        {
                            manufacturingOrder.Attachments.DelRowAtPos(selectedRow - 1);
                            (manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                    }
                    // Outside add mode, update mode is set even when nothing was deleted, which
                    // leaves the form marked as changed.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            // Archive and view modes leave the routing tab combos read-only, so opening tab RtTab2
            // re-enables the operation combo there.
            if (form.Mode == BoFormMode.fm_ARCHIVE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                if (itemEvent.ItemUID == "RtTab2")
                {
                    form.Freeze(true);
                    var items = form.Items;
                    var uomOperOpCombobox = form.Items.Item("operOPCbx");
                    try
                    {
                        uomOperOpCombobox.Enabled = true;
                        return;
                    }
                    finally
                    {
                        // The finally block runs after the return in the try block, so the COM
                        // references are always released and the form is unfrozen.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uomOperOpCombobox, items);
                        form.Freeze(false);
                    }
                }
            }
            // For tab RtTab3, the operation and resource combos are enabled the same way and
            // released in reverse order.
            if (form.Mode == BoFormMode.fm_ARCHIVE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                if (itemEvent.ItemUID == "RtTab3")
                {
                    form.Freeze(true);

                    var items = form.Items;
                    var operCombobox = form.Items.Item("operRPCbx");
                    var resourceCombobox = form.Items.Item("rscRPCbx");
                    try
                    {
                        operCombobox.Enabled = true;
                        resourceCombobox.Enabled = true;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(resourceCombobox, operCombobox, items);
                        form.Freeze(false);
                    }
                }
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Because this is a before event, U_Status read here is the status as it was before
            // the new combo value takes effect.
            if (itemEvent.ItemUID.Equals("9"))
            {
                Form form = itemEvent.CurrentForm;
                IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                previousStatus = manufacturingOrder.U_Status;
            }
            // A combo change on a row other than rowNumber clears changed. rowNumber itself is not
            // updated in this method.
            if (rowNumber != itemEvent.Row)
            {
                changed = false;
            }

            if (itemEvent.ItemUID.Equals("CoProducts") || itemEvent.ItemUID.Equals("Scraps"))
            {
                if (itemEvent.ColUID.Equals("issueType"))
                {
                    // previousItemUID tracks which matrix was last used. Switching between
                    // CoProducts and Scraps clears changed, so the value is captured again.
                    string currentItemUID = itemEvent.ItemUID;
                    if (string.IsNullOrEmpty(previousItemUID))
                    {
                        previousItemUID = currentItemUID;
                    }
                    if (!previousItemUID.Equals(currentItemUID))
                    {
                        previousItemUID = currentItemUID;
                        changed = false;
                    }
                    if (!changed)
                    {
                        SAPbouiCOM.Matrix matrix = GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                        // Selected is null when the cell has no value, and comboValue then keeps
                        // its earlier content. Otherwise the value selected before this change is
                        // stored.
                        if (((ComboBox)GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row)).Selected != null)
                        {
                            string matrixComboValue = ((ComboBox)GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row)).Selected.Value;
                            string matrixComboDescription = ((ComboBox)GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row)).Selected.Description;
                            comboValue = matrixComboValue;
                        }
                    }
                }
            }
        }

    }
}
