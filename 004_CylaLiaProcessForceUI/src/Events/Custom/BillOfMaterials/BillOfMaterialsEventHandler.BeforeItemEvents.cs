/*
 * Runs before SAP Business One item events on the bill of materials form and decides whether each
 * event goes on, cancelling it with SetBubbleEvent(false) where needed. Most handlers create an
 * empty IBillOfMaterial through UdoFactoryClass, fill it from the open form with LoadFromForm,
 * move to the clicked line (1-based matrix row minus one) and read fields from it; a few write
 * changes back with LoadToForm. State lives in instance fields shared across events:
 * isDisplayAttachment gates presses on the attachment matrix, previousItemUID, rowNumber, changed
 * and comboValue track combo selections, and form is reset on every item press. Several handlers
 * open other forms: item master data, another bill of materials, or the distribution rule
 * selector.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Resources.WIETabs;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Documents.WorkCenters;
using CylaLia.ProcessForce.API.Documents.WorkOrders;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Items.Resources;
using CylaLia.ProcessForce.API.Items.Resources.WIETabs;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterials;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    /// <summary>
    /// Handles item events for forms of type DORBEFEN_OBOMCode. Each handler rebuilds the bill of
    /// materials from the form and can cancel the event with SetBubbleEvent(false).
    /// </summary>
    internal partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Presses on the attachment matrix go through only while isDisplayAttachment is true;
            // the display button sets it before clicking a cell and the browse button clears it.
            if (itemEvent.ItemUID == "Attachment" && !isDisplayAttachment)
            {
                SetBubbleEvent(false);
            }
            // The browse, display and delete buttons are handled here, and the press then still
            // runs through the form-type switch below.
            if (itemEvent.ItemUID == "AttBrwBtn")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                {
                    IBillOfMaterial document = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                    document.LoadFromForm(form);
                    Matrix matrix = form.Items.Item("Attachment").Specific as Matrix;
                    // The flag is cleared before the double-click so that only the display path
                    // lets attachment presses bubble.
                    isDisplayAttachment = false;
                    // Matrix rows are 1-based, so Attachments.Count addresses the last attachment
                    // row; with 3 attachments the focus and double-click go to row 3.
                    matrix.SetCellFocus(document.Attachments.Count, 5);
                    matrix.Columns.Item(5).Cells.Item(document.Attachments.Count).Click(BoCellClickType.ct_Double, 0);
                }
            }
            else if (itemEvent.ItemUID == "AttDspBtn")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                {
                    IBillOfMaterial document = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                    document.LoadFromForm(form);
                    // GetSelectedRow yields -1 when no row is selected; the bound check keeps the
                    // 0-based line selectedRow - 1 inside the attachment list.
                    int selectedRow = GetSelectedRow(form, "Attachment");
                    if (selectedRow != -1 && (selectedRow - 1) < document.Attachments.Count)
                    {
                        document.Attachments.SetCurrentLine(selectedRow - 1);
                        if (!String.IsNullOrEmpty(document.Attachments.U_FullPath))
                        {
                            // The flag is set before the programmatic click so the Attachment
                            // check at the top of this method lets the resulting press through.
                            isDisplayAttachment = true;
                            (form.Items.Item("Attachment").Specific as Matrix).Columns.Item(5).Cells.Item(selectedRow).Click(BoCellClickType.ct_Regular, 0);
                        }
                    }
                }
            }
            else if (itemEvent.ItemUID == "AttDelBtn")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freeze is undone in finally, so the form is unfrozen even if loading or
                    // removing the line throws.
                    form.Freeze(true);
                    IBillOfMaterial document = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                    document.LoadFromForm(form);

                    int selectedRow = GetSelectedRow(form, "Attachment");
                    if (selectedRow != -1 && (selectedRow - 1) < document.Attachments.Count)
                    {
                        document.Attachments.SetCurrentLine(selectedRow - 1);
                        // A line is removed and the whole document rewritten to the form only when
                        // its U_AttPath is non-empty; selecting an empty line changes nothing.
                        if (!String.IsNullOrEmpty(document.Attachments.U_AttPath))
                        {
                            document.Attachments.DelRowAtPos(selectedRow - 1);
                            document.LoadToForm(form);
                        }
                    }
                    // In OK mode, the form is switched to update mode even when no line was removed.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            // This part runs for every press, the attachment buttons included; the document is
            // empty until one of the cases loads its header.
            IBillOfMaterial billOfMaterial = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterials) as IBillOfMaterial;
            SAPbouiCOM.Form t = itemEvent.CurrentForm;

            // The form field is overwritten on each press and later read by the PDclnkButt case.
            this.form = GetApplication().Forms.Item(FormUID);

            if (itemEvent.FormTypeEx == "DORBEFEN_OBOMCode")
            {
                switch (itemEvent.ItemUID)
                {
                    // The add button is checked only in add mode: without an item code in the
                    // header the status bar shows the translated error "mwi28" and the add is
                    // cancelled.
                    case "1":
                        if (this.form.Mode == BoFormMode.fm_ADD_MODE)
                        {
                            billOfMaterial.LoadFromForm(this.form, "header");
                            if (String.IsNullOrEmpty(billOfMaterial.U_ItemCode))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("mwi28"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                            }
                        }
                        break;

                    // Button "90" gets the same item code check in every form mode, not only add
                    // mode.
                    case "90":
                        billOfMaterial.LoadFromForm(t, "header");
                        if (String.IsNullOrEmpty(billOfMaterial.U_ItemCode))
                        {
                            SetBubbleEvent(false);
                            ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("mwi28"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        }
                        break;

                    // The header arrow hands the distribution rule selection to
                    // SelectDistributionRuleEventHandler with the row and this form's UniqueID,
                    // then stops the default link action.
                    case "PDclnkButt":
                        var form = base.application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowHeader(CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials, itemEvent.Row, form, this.form.UniqueID, Objects.BillOfMaterials.ToString());
                        SetBubbleEvent(false, "");
                        break;

                    // The event is cancelled even when the header has no item code, so this link
                    // never runs its default action.
                    case "lnkButton":
                        billOfMaterial.LoadFromForm(t, "header");
                        if (!string.IsNullOrEmpty(billOfMaterial.U_ItemCode))
                        {
                            SAPbouiCOM.Form itemMasterData = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", "");
                            try
                            {
                                itemMasterData.Freeze(true);
                                // The item form is put in find mode, the item code written into
                                // field "5" and button "1" clicked to run the search.
                                itemMasterData.Mode = BoFormMode.fm_FIND_MODE;
                                (itemMasterData.Items.Item("5").Specific as EditText).Value = billOfMaterial.U_ItemCode;
                                itemMasterData.Items.Item("1").Click(BoCellClickType.ct_Regular);
                            }
                            catch (Exception ex)
                            {
                                // Failures while driving the item form are registered rather than
                                // thrown, and the finally block still unfreezes it.
                                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                            finally
                            {
                                itemMasterData.Freeze(false);
                            }
                        }
                        SetBubbleEvent(false);
                        break;

                    default:
                        break;
                }
            }
        }

        public override void OnComboSelectBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Only the issueType column of the CoProducts and Scraps matrices is tracked; other
            // combos pass untouched.
            if (itemEvent.ItemUID.Equals("CoProducts") || itemEvent.ItemUID.Equals("Scraps"))
            {
                if (itemEvent.ColUID.Equals("issueType"))
                {
                    var currentItemUID = itemEvent.ItemUID;
                    // The first tracked event seeds previousItemUID; a different row than
                    // rowNumber, or a switch between CoProducts and Scraps, clears changed so the
                    // value is read again.
                    if (string.IsNullOrEmpty(previousItemUID)) previousItemUID = currentItemUID;
                    if (rowNumber != itemEvent.Row) changed = false;
                    if (!previousItemUID.Equals(currentItemUID))
                    {
                        previousItemUID = currentItemUID;
                        changed = false;
                    }
                    if (!changed)
                    {
                        var matrix = GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as Matrix;
                        // In a before event the combo still holds the old choice, so comboValue
                        // keeps the value shown before the user's new pick; an empty combo leaves
                        // comboValue unchanged.
                        if ((GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row) as ComboBox).Selected != null)
                        {
                            string value = (GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row) as ComboBox).Selected.Value;
                            string description = (GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row) as ComboBox).Selected.Description;
                            comboValue = value;
                        }
                    }
                }
            }
        }

        public override void OnClickBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Only clicks on a real row of the SubItm column in Items are checked; the header row
            // 0 is skipped.
            if (itemEvent.ItemUID == "Items" && itemEvent.ColUID == "SubItm" && itemEvent.Row >= 1)
            {
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    var document = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                    document.LoadFromForm(itemEvent.CurrentForm);
                    document.Items.SetCurrentLine(itemEvent.Row - 1);
                    // A line already marked as a sub-receipt item accepts the click; the return
                    // still runs the finally block, so the form is unfrozen.
                    if (document.Items.U_SubRecepitItem == YesNoType.Yes) return;
                    // The click is cancelled when ItemUtils.IsNotStockAndPPurchaseItem returns
                    // false for the line's item code.
                    if (!ItemUtils.IsNotStockAndPPurchaseItem("", document.Items.U_ItemCode))
                        this.SetBubbleEvent(false);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // A double-click in the file path column either refreshes the form from the document
            // or marks that the file dialog is to be shown.
            if (itemEvent.ItemUID == "Attachment" && itemEvent.ColUID == "fpathCol")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IBillOfMaterial document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                    document.LoadFromForm(form);
                    document.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    // With a full path already stored, the document is written back to the form
                    // and the method returns before IsFileDialogDisplayed is set.
                    if (!String.IsNullOrEmpty(document.Attachments.U_FullPath))
                    {
                        document.LoadToForm(form);
                        return;
                    }
                    // BillOfMaterialsForm reads this static flag; it is set only for lines without
                    // a full path.
                    BillOfMaterialsForm.IsFileDialogDisplayed = true;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            string matrixId = itemEvent.ItemUID;
            string colId = itemEvent.ColUID;
            int row = itemEvent.Row;

            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            // The document is loaded in full because the link may come from any of four matrices.
            var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
            bom.LoadFromForm(form);

            if (matrixId.Equals("Items"))
            {
                bom.Items.SetCurrentLine(row = row - 1);
                var itemcode = bom.Items.U_ItemCode;
                var revision = bom.Items.U_Revision;
                if (colId.Equals("col_1"))
                {
                    // The linked bill of materials opens only if one exists for the line's item
                    // code and revision, and only then is the default link cancelled.
                    if (this.IsItemBillOfMaterials(itemcode, revision))
                    {
                        FormOpener.OpenBillOfMaterials(itemcode, revision);
                        this.SetBubbleEvent(false);
                    }
                }
                else if (colId.Equals("col_3"))
                {
                    // The item details form opens without cancelling the event, so the default
                    // link action also runs.
                    FormOpener.OpenItemDetails(itemcode);
                }
                else if (colId.Equals("OcrCodeDS"))
                {
                    var formx = base.application.Forms.Item(itemEvent.FormUID);
                    // Each matrix passes its own name and Objects value so the distribution rule
                    // form knows which line list it serves.
                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.BillOfMaterials, "Items", itemEvent.Row, formx, form.UniqueID, Objects.BillOfMaterialsItems.ToString());
                    SetBubbleEvent(false, "");
                }
            }
            else if (matrixId.Equals("CoProducts"))
            {
                bom.CoProducts.SetCurrentLine(row = row - 1);
                var itemcode = bom.CoProducts.U_ItemCode;
                var revision = bom.CoProducts.U_Revision;
                if (colId.Equals("col_1"))
                {
                    if (this.IsItemBillOfMaterials(itemcode, revision))
                    {
                        FormOpener.OpenBillOfMaterials(itemcode, revision);
                        this.SetBubbleEvent(false);
                    }
                }
                else if (colId.Equals("col_3"))
                {
                    FormOpener.OpenItemDetails(itemcode);
                }
                else if (colId.Equals("OcrCodeDS"))
                {
                    var formx = base.application.Forms.Item(itemEvent.FormUID);
                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.BillOfMaterials, "CoProducts", itemEvent.Row, formx, form.UniqueID, Objects.BillOfMaterialsCoProducts.ToString());
                    SetBubbleEvent(false, "");
                }
            }
            else if (matrixId.Equals("Scraps"))
            {
                bom.Scraps.SetCurrentLine(row = row - 1);
                var itemcode = bom.Scraps.U_ItemCode;
                var revision = bom.Scraps.U_Revision;
                if (colId.Equals("col_1"))
                {
                    if (this.IsItemBillOfMaterials(itemcode, revision))
                    {
                        FormOpener.OpenBillOfMaterials(itemcode, revision);
                        this.SetBubbleEvent(false);
                    }
                }
                else if (colId.Equals("col_3"))
                {
                    FormOpener.OpenItemDetails(itemcode);
                }
                else if (colId.Equals("OcrCodeDS"))
                {
                    var formx = base.application.Forms.Item(itemEvent.FormUID);
                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.BillOfMaterials, "Scraps", itemEvent.Row, formx, form.UniqueID, Objects.BillOfMaterialsScraps.ToString());
                    SetBubbleEvent(false, "");
                }
            }
            else if (matrixId.Equals("Phantoms"))
            {
                // Phantoms has no OcrCodeDS branch, so only the BOM and item links are handled for
                // it.
                bom.Phantoms.SetCurrentLine(row = row - 1);
                var itemcode = bom.Phantoms.U_ItemCode;
                var revision = bom.Phantoms.U_Revision;
                if (colId.Equals("col_1"))
                {
                    if (this.IsItemBillOfMaterials(itemcode, revision))
                    {
                        FormOpener.OpenBillOfMaterials(itemcode, revision);
                        this.SetBubbleEvent(false);
                    }
                }
                else if (colId.Equals("col_3"))
                {
                    FormOpener.OpenItemDetails(itemcode);
                }
            }
        }

        private bool IsItemBillOfMaterials(string itemCode, string revision)
        {
            // Passes an empty first argument and false as the last argument; the result is
            // whatever BillOfMaterialExists returns for that item code and revision.
            return ItemUtils.Technology.BillOfMaterialExists(String.Empty, itemCode, revision, false);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form fiooForm = itemEvent.CurrentForm;
            // Any exception, such as a missing "Load" data source, is swallowed and the matrix
            // load goes ahead.
            try
            {
                int load = 0;
                // "Load" acts as a countdown of matrix loads to skip: with "2" this load is
                // cancelled and "1" stored, the next is cancelled and "0" stored, and the third
                // proceeds; a value that doesn't parse or is 0 or less never cancels.
                if (Int32.TryParse(fiooForm.DataSources.UserDataSources.Item("Load").Value, out load) && load > 0)
                {
                    this.SetBubbleEvent(false);
                    fiooForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            { }
        }
    }
}
