/*
 * Sets up the manufacturing order form's validators, matrix-to-tab mapping and resize data, and
 * handles "before" events for item presses and combo selections. Each validator runs three steps
 * in order: it loads the document from the header and the four matrices, recalculates formulas,
 * then writes the results back without UI operations. Item presses open linked documents and the
 * distribution rule form, run the attachment browse, display and delete buttons through a document
 * loaded from the form, and record the form mode and order status before button "1" is handled.
 * Combo selections store the status and the previously selected issue type in fields of the class.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the column positions of the grid "OprRscGrd" once and caches them in a static
        /// field. Any exception is swallowed, so if the form is not open the getter returns null
        /// and tries again on the next access.
        /// </summary>
        public static Dictionary<string, int> ResourceColumnsIndexes
        {
            get
            {
                if (_resourceColumnsIndexes == null)
                {
                    try
                    {
                        var form = ConnectionHolder.Application.Forms.Item(formUid);
                        _resourceColumnsIndexes = GetGridColumnPositions(form.Items.Item("OprRscGrd").Specific);
                    }
                    catch
                    {
                    }
                }

                return _resourceColumnsIndexes;
            }
        }

        public ManufacturingOrderEventHandler()
        {
            FrmValidator = new FormValidator(string.Empty, ObjectTypes.ManufacturingOrder, "DORBEFEN_ManufacOrd");
            // Header fields Factor, Quantity, Y_P_E and Q_P_E get the three-step reload,
            // recalculate and write-back chain.
            FrmValidator.AddValidator(new[] { "Factor", "Quantity", "Y_P_E", "Q_P_E" }, new FormValidator.ItemValidator(string.Empty, new FormValidator.FormValidatorInvoker("LoadFromForm", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms","CoProducts" } }),
                new FormValidator.FormValidatorInvoker("RecalcFormulas"),
                new FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } })));
            // The Items and Phantoms matrices only run the chain for the listed columns. The
            // column set differs from the one used for CoProducts and Scraps below.
            FrmValidator.AddValidator(new[] { "Items", "Phantoms" }, new FormValidator.ItemValidator(string.Empty, new[] { "col_0", "Fac", "Qty", "formula", "Scr" }, new FormValidator.FormValidatorInvoker("LoadFromForm", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } }),
                new FormValidator.FormValidatorInvoker("RecalcFormulas"),
                new FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } })));
            FrmValidator.AddValidator(new[] { "CoProducts", "Scraps" }, new FormValidator.ItemValidator(string.Empty, new[] { "col_0", "col_4", "col_6", "formula" }, new FormValidator.FormValidatorInvoker("LoadFromForm", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } }),
               new FormValidator.FormValidatorInvoker("RecalcFormulas"),
               new FormValidator.FormValidatorInvoker("LoadToFormWithoutUIOperations", new object[] { "{FORM_OBJECT}", new[] { "header", "Items", "Scraps", "Phantoms", "CoProducts" } })));


            // Pairs each matrix with the folder tab that holds it and a number.
            MtxInfo = new MatrixAdditionalInformation();
            MtxInfo.AddInformation("Items", "tab_2", 3);
            MtxInfo.AddInformation("CoProducts", "tab_0", 1);
            MtxInfo.AddInformation("Scraps", "tab_3", 4);
            MtxInfo.AddInformation("Phantoms", "tab_1", 2);

            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout file is only
            // found when the add-on runs from its install folder.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ManufacturingOrder\DORBEFEN_ManufacturingOrderForm.xml");
        }

        /// <summary>
        /// Returns the first field of every record, in query order. An empty result gives an empty
        /// list, and the recordset is disposed when the method ends.
        /// </summary>
        List<string> GetAvalibleRouting(string itemcode, string revision)
        {
            using (var res = Query.TechnologyQueries.GetAvalibleRouting(string.Empty, itemcode, revision))
            {
                var result = new List<string>();
                for (int i = 0; i < res.RecordCount; i++)
                {
                    result.Add(res.Fields.Item(0).Value);
                    // Without this step every pass would read the same first record.
                    res.MoveNext();
                }

                return result;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // A press on the attachments matrix is cancelled unless the display button has just
            // set isDisplayAttachment before its own programmatic click.
            if (itemEvent.ItemUID == "Attchmts" && !isDisplayAttachment)
            {
                SetBubbleEvent(false);
            }
            // Before button "1" is processed, the form is frozen and its mode and order status are
            // stored.
            if (itemEvent.ItemUID.Equals("1"))
            {
                form.Freeze(true);
                previousFormMode = form.Mode;
                prevoiusMorStatus = GetMORStatus(form);
            }
            if (itemEvent.ItemUID == "rtgCodLnk")
            {

                // The document is loaded from the form so the link uses the item code and revision
                // currently shown, including unsaved edits.
                IManufacturingOrder UDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterialsTechnology(UDO.U_ItemCode, UDO.U_Revision);
            }
            else if (itemEvent.ItemUID == "parMorLnk")
            {
                // The parent order's DocEntry comes from row 0 of the header data source. The
                // event is then cancelled so the default link action does not also run.
                string docEntry = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_ParentMorDocEntry", 0).Trim();
                API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, ObjectTypes.ManufacturingOrder);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID == "PDclnkButt")
            {
                Form activeForm = base.application.Forms.Item(itemEvent.FormUID);

                // The clicked row and the form's unique ID are passed so the rule form can be tied
                // back to this order. The default behaviour is suppressed afterwards.
                SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowHeader(API.Core.ObjectTypes.ManufacturingOrder, itemEvent.Row, activeForm, form.UniqueID, API.Documents.SelectDistributionRule.Objects.ManufacturingOrder.ToString());

                SetBubbleEvent(false, "");
            }
            else if (itemEvent.ItemUID == "AttBrwBtn")
            {
                IManufacturingOrder UDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                var matrix = form.Items.Item("Attchmts").Specific as Matrix;
                // Clears the flag first, so later plain presses on the matrix are blocked again.
                isDisplayAttachment = false;
                // Focuses column 5 of the row numbered by Attachments.Count and double-clicks it.
                // For example, with three attachment lines this is matrix row 3.
                matrix.SetCellFocus(UDO.Attachments.Count, 5);
                matrix.Columns.Item(5).Cells.Item(UDO.Attachments.Count).Click(BoCellClickType.ct_Double);
            }
            else if (itemEvent.ItemUID == "AttDspBtn")
            {
                IManufacturingOrder UDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                int row = GetSelectedRow(form, "Attchmts");

                if (row != -1 && row - 1 < UDO.Attachments.Count)
                {
                    UDO.Attachments.SetCurrentLine(row - 1);
                    if (!string.IsNullOrEmpty(UDO.Attachments.U_FullPath))
                    {
                        var matrix = form.Items.Item("Attchmts").Specific as Matrix;
                        // Set before the click so that the press the click raises on "Attchmts"
                        // passes the check in this handler.
                        isDisplayAttachment = true;
                        matrix.Columns.Item(5).Cells.Item(row).Click(BoCellClickType.ct_Regular);
                    }
                }
            }
            else if (itemEvent.ItemUID == "AttDelBtn")
            {
                try
                {
                    // The form stays frozen while the row is removed and the document is written
                    // back. The finally block always unfreezes it.
                    form.Freeze(true);
                    IManufacturingOrder UDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                    (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    int row = GetSelectedRow(form, "Attchmts");
                    if (row != -1 && row - 1 < UDO.Attachments.Count)
                    {
                        UDO.Attachments.SetCurrentLine(row - 1);
                        // Only lines with a stored attachment path are deleted.
                        if (!string.IsNullOrEmpty(UDO.Attachments.U_AttPath))
                        {
                            UDO.Attachments.DelRowAtPos(row - 1);
                            (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                    }
                    // Outside add mode the form is put into update mode even when no row was
                    // removed.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally { form.Freeze(false); }
            }
            else if (form.Mode == BoFormMode.fm_ARCHIVE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                // In archive or view mode, pressing these tabs enables their combo boxes. The COM
                // objects are released and the form is unfrozen even if enabling fails.
                if (itemEvent.ItemUID == "RtTab2")
                {
                    form.Freeze(true);
                    Items _items = form.Items;
                    Item _item = form.Items.Item("operOPCbx");
                    try
                    {
                        _item.Enabled = true;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(_item, _items);
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "RtTab3")
                {
                    // The RtTab3 tab enables both the operation and resource combo boxes.
                    form.Freeze(true);
                    Items _items = form.Items;
                    Item _item = form.Items.Item("operRPCbx");
                    Item _item2 = form.Items.Item("rscRPCbx");

                    try
                    {
                        _item.Enabled = true;
                        _item2.Enabled = true;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(_item2, _item, _items);
                        form.Freeze(false);
                    }
                }
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("9"))
            {
                // The status is read before the selection on combo "9" takes effect, so
                // previousStatus holds the value being replaced.
                Form form = itemEvent.CurrentForm;
                IManufacturingOrder UDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                previousStatus = UDO.U_Status;
            }
            // A selection on a different row than rowNumber clears changed, so the old value is
            // captured again.
            if (rowNumber != itemEvent.Row)
            {
                changed = false;
            }
            if (itemEvent.ItemUID.Equals("CoProducts") || itemEvent.ItemUID.Equals("Scraps"))
            {
                if (itemEvent.ColUID.Equals("issueType"))
                {
                    string newItemUID = itemEvent.ItemUID;
                    // The first issue-type selection seeds previousItemUID. Switching between
                    // CoProducts and Scraps clears changed, so the old value is captured for the
                    // new matrix.
                    if (string.IsNullOrEmpty(previousItemUID))
                    {
                        previousItemUID = newItemUID;
                    }
                    if (!previousItemUID.Equals(newItemUID))
                    {
                        previousItemUID = newItemUID;
                        changed = false;
                    }
                    if (!changed)
                    {
                        Matrix MatrixComp = GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as Matrix;
                        // Only a cell with a current selection updates comboValue. An empty cell
                        // leaves the earlier value in place.
                        if (((ComboBox)GetMatrixCell(MatrixComp, itemEvent.ColUID, itemEvent.Row)).Selected != null)
                        {
                            string oldValue = ((ComboBox)GetMatrixCell(MatrixComp, itemEvent.ColUID, itemEvent.Row)).Selected.Value;
                            string olddescription = ((ComboBox)GetMatrixCell(MatrixComp, itemEvent.ColUID, itemEvent.Row)).Selected.Description;
                            comboValue = oldValue;
                        }
                    }
                }
            }
        }
    }
}
