/*
 * Handles the events of the item mass replace form, where the user picks an original item and a
 * replacement item with their revisions and chooses which bills of materials to change. Picking
 * the original item, or a revision of it, loads that item's item, co-product and scrap lines into
 * the BomsDt data table, which backs the BomMtx matrix. The check boxes on the form mark or unmark
 * every row of one line kind. The OK button validates the input, asks for confirmation and hands
 * the selected rows to BillOfMaterialsMassUpdater. Two flags set when an item is picked tell the
 * data selector callback which revision fields to fill, and the link buttons open the related bill
 * of materials or item.
 */
using CylaLia.ProcessForce.common;
using System;
using SAPbouiCOM;
using System.Collections.Generic;

using System.Text;
using System.Globalization;
using System.Linq;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemMassReplace
{
    [EnableEvent("DORBEFEN_ItemMassRep")]
    partial class ItemMassReplaceEventHandler : ApplicationItemEvent
    {
        public ItemMassReplaceEventHandler() { }
        /// <summary>
        /// Runs before a button press; only item "1", the form's standard OK button, is handled.
        /// Codes, revisions and both ratios are read from the user data sources, checked by
        /// ValidateItems, and each failure result shows its own translated status bar message. On
        /// success the matrix edits are flushed, the ticked rows are collected and the user is
        /// asked to confirm before UpdateBoms runs.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "1")
                {
                    string originalItemCode = form.DataSources.UserDataSources.Item("OrgItmUds").ValueEx;
                    string newItemCode = form.DataSources.UserDataSources.Item("NewItmUds").ValueEx;
                    string revCodeOriginal = form.DataSources.UserDataSources.Item("OrgRev").ValueEx;
                    string revDescOriginal = form.DataSources.UserDataSources.Item("OrgRevDsc").ValueEx;
                    string revCodeNew = form.DataSources.UserDataSources.Item("NewRev").ValueEx;
                    string revDescNew = form.DataSources.UserDataSources.Item("NewRevDsc").ValueEx;
                    // Both ratio helpers return -1 when the field text cannot be parsed, and that
                    // value goes to ValidateItems with the other inputs.
                    double quantityRatio = GetQuantityRatio(FormUID);
                    double scrapRatio = GetScrapRatio(FormUID);

                    var result = BillOfMaterialsMassUpdater.ValidateItems(originalItemCode, newItemCode, revCodeOriginal, revCodeNew, quantityRatio, scrapRatio);

                    switch (result)
                    {
                        case ValidationResult.Success:
                            (form.Items.Item("BomMtx").Specific as Matrix).FlushToDataSource();
                            List<BillOfMaterialsHeaderData> boms = BillOfMaterialsMassUpdater.GetSelectedBoms(form.DataSources.DataTables.Item("BomsDt"));

                            // Validation passed but no row is ticked, so nothing is updated and
                            // the user sees a message naming the original item.
                            if (boms.Count == 0)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_NoBillOfMaterialsSelectedError", originalItemCode);
                                break;
                            }

                            // The three line-kind check box states are read here and passed to
                            // UpdateBoms together with the selected rows.
                            bool chkItemChecked = form.DataSources.UserDataSources.Item("chkItmUds").Value.Trim() == "Y";
                            bool chkCoProdChecked = form.DataSources.UserDataSources.Item("chkCopUds").Value.Trim() == "Y";
                            bool chkScrpInitChecked = form.DataSources.UserDataSources.Item("chkScrUds").Value.Trim() == "Y";


                            // The confirmation text lists every selected row; MessageBox returns 1
                            // for the first button, the translated "Yes".
                            var text = GetBomInfo(originalItemCode, newItemCode, boms);
                            var yes = CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes");
                            var no = CylaLia.Core.Translations.Translation.GetTranslatedMessage("No");
                            if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(text, 1, yes, no) == 1)
                            {
                                // The update result is stored on the summary form's static
                                // SummaryData before that form is loaded through the dispatcher,
                                // so the results are in place when it opens.
                                ItemMassReplaceSummaryForm.SummaryData = BillOfMaterialsMassUpdater.UpdateBoms(boms, newItemCode, revCodeNew, quantityRatio, scrapRatio, chkItemChecked, chkCoProdChecked, chkScrpInitChecked);

                                Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_IMRS_Init").LoadForm();
                            }

                            break;
                        case ValidationResult.InvalidOriginalItemCodeError:
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_InvalidOrgItemCodeError");
                            break;
                        case ValidationResult.InvalidNewItemCodeError:
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_InvalidNewItemCodeError");
                            break;
                        case ValidationResult.ItemsAreTheSameError:
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_ItemsTheSameError");
                            break;
                        case ValidationResult.InvalidQuantityRatio:
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_InvalidRatioError");
                            break;
                        case ValidationResult.NoDefaultWarehouseForNewItem:
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_NewItemDoesNotHaveADefaultWarehouseCode");
                            break;
                    }
                    // Reached after every outcome of the OK button, including success, a "No"
                    // answer and each validation error, so the form's default OK processing never
                    // runs.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }
        /// <summary>
        /// Sets the selection column (column 1) of BomsDt to "Y" or "N" on every row whose line
        /// kind (column 2) matches componentsReplace, then reloads the matrix from the table. The
        /// kind text is parsed with Enum.Parse ignoring case, so a value that names no
        /// ComponentsReplace member throws and the exception is rethrown. Example: with value true
        /// and Coproduct, each row whose column 2 parses to Coproduct gets "Y" and the other rows
        /// keep their marks.
        /// </summary>
        private void SelectUnselectProduct(Form form, bool value, ComponentsReplace componentsReplace)
        {
            DataTable boms = form.DataSources.DataTables.Item("BomsDt");
            string yesNo = value ? "Y" : "N";
            int rowsCount = boms.Rows.Count;
            try
            {
                // Freezing stops the form redrawing on each cell write; the finally block
                // unfreezes it even when parsing throws.
                form.Freeze(true);
                for (int i = 0; i < rowsCount; i++)
                {
                    object spcInt = boms.Columns.Item(2).Cells.Item(i).Value;
                    if ((ComponentsReplace)Enum.Parse(typeof(ComponentsReplace), spcInt.ToString(), true) == componentsReplace)
                    {
                        boms.Columns.Item(1).Cells.Item(i).Value = yesNo;
                    }
                }
                (form.Items.Item("BomMtx").Specific as Matrix).LoadFromDataSource();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Runs after a button press. It first brings forward a form whose UID is kept in
        /// msFormUid, then reapplies whichever line-kind check box was pressed to the matching rows
        /// of the matrix.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // An empty msFormUid means no linked form is recorded, so the lookup is skipped.
                string formUid = form.DataSources.UserDataSources.Item("msFormUid").Value;
                if (!string.IsNullOrEmpty(formUid))
                {
                    try
                    {
                        // Forms.Item throws when no form with that UID is open. The catch then
                        // clears the stored UID so the lookup is not tried again on the next
                        // press.
                        // The linked form is only brought to the front; the check-box branches
                        // below still operate on this form.
                        CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid).Select();
                        SetBubbleEvent(false);
                    }
                    catch (Exception)
                    {
                        form.DataSources.UserDataSources.Item("msFormUid").Value = string.Empty;
                    }
                }
                // Each check box has its own user data source; its current "Y" state decides
                // whether the rows of that kind are marked or unmarked.
                if (itemEvent.ItemUID == "chkItems")
                {
                    bool chkItemChecked = form.DataSources.UserDataSources.Item("chkItmUds").Value.Trim() == "Y";
                    SelectUnselectProduct(form, chkItemChecked, ComponentsReplace.Item);
                }
                if (itemEvent.ItemUID == "chkCoProd")
                {
                    bool chkCoProdChecked = form.DataSources.UserDataSources.Item("chkCopUds").Value.Trim() == "Y";
                    SelectUnselectProduct(form, chkCoProdChecked, ComponentsReplace.Coproduct);
                }
                if (itemEvent.ItemUID == "chkScrp")
                {
                    bool chkSrpChecked = form.DataSources.UserDataSources.Item("chkScrUds").Value.Trim() == "Y";
                    SelectUnselectProduct(form, chkSrpChecked, ComponentsReplace.Scrap);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }
        /// <summary>
        /// True when the item lookup returns at least one bill of materials record; the using block
        /// disposes the recordset on both return paths.
        /// </summary>
        bool IsItemBillOfMaterials(string itemCode)
        {
            using (CTRecordset billOfMaterials = ItemUtils.Technology.GetBillOfMaterialCode("", itemCode))
            {
                if (billOfMaterials.RecordCount == 0) return false;
                else return true;
            }
        }
        /// <summary>
        /// Handles the link arrows in BomMtx before the default action. Item code and revision are
        /// read from the clicked row whatever the column is.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("BomMtx"))
                {
                    Matrix matrix = itemEvent.CurrentForm.Items.Item("BomMtx").Specific as Matrix;
                    int row = itemEvent.Row;
                    string itemCode = (matrix.Columns.Item("ItmCodeCol").Cells.Item(row).Specific as EditText).Value;
                    string revision = (matrix.Columns.Item("RevCodeCol").Cells.Item(row).Specific as EditText).Value;
                    if (itemEvent.ColUID.Equals("ItmCodeCol"))
                    {
                        // When the item has no bill of materials the method returns with the event
                        // still bubbling, so the default link action runs instead.
                        if (!IsItemBillOfMaterials(itemCode)) return;

                        // The bill of materials opens at the row's revision, and the default link
                        // action is then suppressed.
                        FormOpener.OpenBillOfMaterials(itemCode, revision);
                        SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID.Equals("RevCodeCol"))
                    {
                        // The revision column opens the item details, and here the default link
                        // action is not suppressed.
                        FormOpener.OpenItemDetails(itemCode);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }
        /// <summary>
        /// Runs before a click. A click on either revision combo box rebuilds its list, and a click
        /// on a link button opens the related bill of materials or item details.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "RevItmTbx")
                {
                    Form f = itemEvent.CurrentForm;

                    // The valid values are cleared and refilled on every click, so the list
                    // matches the item currently in the original item field; each value gets an
                    // empty description.
                    ComboBox combo = (ComboBox)f.Items.Item("RevItmTbx").Specific;
                    CylaLia.Core.UI.Tools.UITools.ClearComboBox(combo);
                    string orgItmCode = f.DataSources.UserDataSources.Item("OrgItmUds").Value.Trim();
                    foreach (string revision in GetAvailbleRevisions(orgItmCode))
                    {
                        combo.ValidValues.Add(revision, "");
                    }
                }
                if (itemEvent.ItemUID == "RevNItmTbx")
                {
                    Form f = itemEvent.CurrentForm;

                    ComboBox combo = (ComboBox)f.Items.Item("RevNItmTbx").Specific;
                    CylaLia.Core.UI.Tools.UITools.ClearComboBox(combo);
                    // The list here comes from the new item field, not the original one.
                    string orgItmCode = f.DataSources.UserDataSources.Item("NewItmUds").Value.Trim();
                    foreach (string revision in GetAvailbleRevisions(orgItmCode))
                    {
                        combo.ValidValues.Add(revision, "");
                    }
                }


                // The original item's bill of materials link needs a revision; without one an
                // error is shown and the click is stopped.
                if (itemEvent.ItemUID.Equals("OrgLnk"))
                {
                    string rev = form.DataSources.UserDataSources.Item("OrgRev").ValueEx;
                    if (!string.IsNullOrEmpty(rev))
                    {
                        string itemCode = form.DataSources.UserDataSources.Item("OrgItmUds").ValueEx;
                        // An item with no bill of materials returns here with the click still
                        // bubbling and nothing opened.
                        if (!IsItemBillOfMaterials(itemCode)) return;
                        FormOpener.OpenBillOfMaterials(itemCode, rev);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        string msg = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ITEM_MASS_REPLACE_REVISION_MISSING");
                            ((IStatusBar)CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar).SetText(msg, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                else if (itemEvent.ItemUID.Equals("NewLnk"))
                {
                    // Same flow as the original item link, using the new item's revision and code.
                    string rev = form.DataSources.UserDataSources.Item("NewRev").ValueEx;
                    if (!string.IsNullOrEmpty(rev))
                    {
                        string itemCode = form.DataSources.UserDataSources.Item("NewItmUds").ValueEx;
                        if (!IsItemBillOfMaterials(itemCode)) return;
                        FormOpener.OpenBillOfMaterials(itemCode, rev);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        string msg = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ITEM_MASS_REPLACE_REVISION_MISSING");
                            ((IStatusBar)CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar).SetText(msg, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                else if (itemEvent.ItemUID.Equals("OrgRevLnk"))
                {
                    // With no original revision the click falls through to its default handling,
                    // and no message is shown.
                    if (string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("OrgRev").ValueEx))
                        return;

                    FormOpener.OpenItemDetails(form.DataSources.UserDataSources.Item("OrgItmUds").ValueEx);
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID.Equals("NewRevLnk"))
                {
                    // Same as the original revision link, using the new item's revision and code.
                    if (string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("NewRev").ValueEx))
                        return;

                    FormOpener.OpenItemDetails(form.DataSources.UserDataSources.Item("NewItmUds").ValueEx);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }
        /// <summary>
        /// Runs after a combo box selection. Choosing an original revision stores its name and
        /// reloads the matrix with that revision's lines; choosing a new revision only stores its
        /// name.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "RevItmTbx")
                {
                    Form f = itemEvent.CurrentForm;
                    // The combo box is bound to OrgRev, so after the selection this data source
                    // already holds the chosen revision code.
                    string revCode = f.DataSources.UserDataSources.Item("OrgRev").Value.Trim();
                    string itemCode = f.DataSources.UserDataSources.Item("OrgItmUds").Value.Trim();
                    string originalRevDescription = ItemUtils.GetRevisionName(itemCode, revCode);
                    f.DataSources.UserDataSources.Item("OrgRevDsc").Value = originalRevDescription;

                    List<BillOfMaterialsHeaderData> newComponentList = new List<BillOfMaterialsHeaderData>();
                    // The three line kinds are queried one after another, so the table lists item
                    // lines first, then co-products, then scrap.
                    newComponentList.AddRange(BillOfMaterialsMassUpdater.GetBomData(itemCode, revCode, ComponentsReplace.Item));
                    newComponentList.AddRange(BillOfMaterialsMassUpdater.GetBomData(itemCode, revCode, ComponentsReplace.Coproduct));
                    newComponentList.AddRange(BillOfMaterialsMassUpdater.GetBomData(itemCode, revCode, ComponentsReplace.Scrap));
                    string itemDescription = string.Empty;
                    string defRevCode = ItemUtils.ItemDetails.GetDefaultRevisionForItem("", itemCode, out itemDescription);

                    // With no lines the item description is cleared and the table is emptied, so
                    // no row from an earlier item stays selectable.
                    if (newComponentList.Count == 0)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_NoBillOfMaterialsMatchesConditionsInfo", itemCode);
                        f.DataSources.UserDataSources.Item("OrgDscUds").ValueEx = string.Empty;
                        f.DataSources.DataTables.Item("BomsDt").Rows.Clear();
                        ((Matrix)f.Items.Item("BomMtx").Specific).LoadFromDataSource();
                    }
                    else
                    {
                        // Current check box states set the first selection of the rows as they are
                        // written into BomsDt.
                        bool chkItemChecked = f.DataSources.UserDataSources.Item("chkItmUds").Value.Trim() == "Y";
                        bool chkCoProdChecked = f.DataSources.UserDataSources.Item("chkCopUds").Value.Trim() == "Y";
                        bool chkScrpInitChecked = f.DataSources.UserDataSources.Item("chkScrUds").Value.Trim() == "Y";
                        BillOfMaterialsMassUpdater.SetDataTable(newComponentList, f.DataSources.DataTables.Item("BomsDt"), chkItemChecked, chkCoProdChecked, chkScrpInitChecked);
                        ((Matrix)f.Items.Item("BomMtx").Specific).LoadFromDataSource();
                    }
                }
                if (itemEvent.ItemUID == "RevNItmTbx")
                {
                    Form f = itemEvent.CurrentForm;
                    // Only the revision description changes for the new item; the matrix always
                    // reflects the original item.
                    string revCode = f.DataSources.UserDataSources.Item("NewRev").Value.Trim();
                    string newRevDescription = ItemUtils.GetRevisionName(f.DataSources.UserDataSources.Item("NewItmUds").Value.Trim(), revCode);
                    f.DataSources.UserDataSources.Item("NewRevDsc").Value = newRevDescription;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }
        /// <summary>
        /// Returns only the keys of the pairs returned for the item, which are the revision codes
        /// shown in the combo boxes.
        /// </summary>
        List<string> GetAvailbleRevisions(string itemcode)
        {

            return ItemUtils.ItemDetails.GetListOfRevisonsForItem("", itemcode).Select(kvp => kvp.Key).ToList(); 
        }
        /// <summary>
        /// Runs after a choose-from-list closes. Picking the original item fills its code, name and
        /// default revision and loads its item, co-product and scrap lines; picking the new item
        /// fills its code, name and default revision.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                SAPbouiCOM.DataTable value = cflEvent.SelectedObjects;
                // SelectedObjects is null when the list closes without a selection, and then
                // nothing changes.
                if (value == null) return;
                Form form = itemEvent.CurrentForm;
                if (cflEvent.ChooseFromListUID == "CFL_OrgItemCode")
                {
                    // The flag tells OnDataSelectionAfter that a revision chosen later belongs to
                    // the original item.
                    originalItemCodeChanging = true;
                    String code = value.GetValue("ItemCode", 0);
                    // The matrix lines come from the revision returned by
                    // BillOfMaterialsMassUpdater.GetDefaultRevsion, while the revision fields
                    // below are filled from ItemUtils.
                    string defaultRevision = BillOfMaterialsMassUpdater.GetDefaultRevsion(code);
                    List<BillOfMaterialsHeaderData> boms = BillOfMaterialsMassUpdater.GetBomData(code, defaultRevision, ComponentsReplace.Item);
                    boms.AddRange(BillOfMaterialsMassUpdater.GetBomData(code, defaultRevision, ComponentsReplace.Coproduct));
                    boms.AddRange(BillOfMaterialsMassUpdater.GetBomData(code, defaultRevision, ComponentsReplace.Scrap));
                    string defRevDescription = string.Empty;
                    string defRev = ItemUtils.ItemDetails.GetDefaultRevisionForItem("", code, out defRevDescription);
                    form.DataSources.UserDataSources.Item("OrgRev").ValueEx = defRev;
                    form.DataSources.UserDataSources.Item("OrgRevDsc").ValueEx = defRevDescription;
                    // The item code is still stored when no lines match, and the description and
                    // table are cleared so the matrix shows no lines.
                    if (boms.Count == 0)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_NoBillOfMaterialsMatchesConditionsInfo", code);
                        form.DataSources.UserDataSources.Item("OrgItmUds").ValueEx = code;
                        form.DataSources.UserDataSources.Item("OrgDscUds").ValueEx = string.Empty;
                        form.DataSources.DataTables.Item("BomsDt").Rows.Clear();
                        ((Matrix)form.Items.Item("BomMtx").Specific).LoadFromDataSource();
                    }
                    else
                    {
                        form.DataSources.UserDataSources.Item("OrgItmUds").ValueEx = code;
                        // The item name is looked up only when lines were found; the empty branch
                        // leaves the description blank.
                        form.DataSources.UserDataSources.Item("OrgDscUds").ValueEx = CylaLia.Core.DI.Tools.ItemUtils.GetItemName(string.Empty, code);
                        bool chkItemChecked = form.DataSources.UserDataSources.Item("chkItmUds").Value.Trim() == "Y";
                        bool chkCoProdChecked = form.DataSources.UserDataSources.Item("chkCopUds").Value.Trim() == "Y";
                        bool chkScrpInitChecked = form.DataSources.UserDataSources.Item("chkScrUds").Value.Trim() == "Y";
                        BillOfMaterialsMassUpdater.SetDataTable(boms, form.DataSources.DataTables.Item("BomsDt"), chkItemChecked, chkCoProdChecked, chkScrpInitChecked);
                        ((Matrix)form.Items.Item("BomMtx").Specific).LoadFromDataSource();
                    }
                }
                else if (cflEvent.ChooseFromListUID == "CFL_NewItemCode")
                {
                    // This flag routes a later data selector result to the new item's revision
                    // fields.
                    newItemCodeChanging = true;
                    String code = value.GetValue("ItemCode", 0);
                    form.DataSources.UserDataSources.Item("NewItmUds").ValueEx = code;
                    form.DataSources.UserDataSources.Item("NewDscUds").ValueEx = CylaLia.Core.DI.Tools.ItemUtils.GetItemName(string.Empty, code);
                    string newRevDesciption = string.Empty;
                    string defRevCode = ItemUtils.ItemDetails.GetDefaultRevisionForItem("", code, out newRevDesciption);
                    form.DataSources.UserDataSources.Item("NewRev").ValueEx = defRevCode;
                    form.DataSources.UserDataSources.Item("NewRevDsc").ValueEx = newRevDesciption;
                }
                // Runs for every choose-from-list event that reaches this point, whichever list
                // UID fired.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }
        /// <summary>
        /// Receives the rows chosen in the data selector and writes the first one into the revision
        /// code and description of the item picked last. The form type check keeps results meant
        /// for other forms out.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Forms.Item throws when no form with this UID is open, and the outer catch
                // rethrows that exception.
                if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_ItemMassRep")
                {
                    Form f = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        // SortedList orders by key, so Keys[0] is the row with the lowest key; an
                        // empty list or an empty row leaves both selectors open.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            Dictionary<string, object> dataRow = data[data.Keys[0]];

                            // A Code or Description value that is not a string throws here, and
                            // the inner catch logs it through the exception handler instead of
                            // passing it on.
                            string code = (string)dataRow["Code"];

                            string description = (string)dataRow["Description"];

                            // The original item has priority when both flags are set; negating the
                            // flag that was true resets it to false, so the next result goes to
                            // the other item or to neither.
                            if (originalItemCodeChanging)
                            {
                                f.DataSources.UserDataSources.Item("OrgRev").ValueEx = code;
                                f.DataSources.UserDataSources.Item("OrgRevDsc").ValueEx = description;
                                originalItemCodeChanging = !originalItemCodeChanging;
                            }
                            else if (newItemCodeChanging)
                            {
                                f.DataSources.UserDataSources.Item("NewRev").ValueEx = code;
                                f.DataSources.UserDataSources.Item("NewRevDsc").ValueEx = description;
                                newItemCodeChanging = !newItemCodeChanging;
                            }

                            // Both selector objects are disposed once a row is applied, and also
                            // when neither flag was set.
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }
        /// <summary>
        /// Sends only events whose form type is DORBEFEN_ItemMassRep to this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {

                return itemEvent.FormTypeEx == "DORBEFEN_ItemMassRep";
            }
            catch (Exception)
            {
                throw;
            }
            finally { }
        }

        /// <summary>
        /// Parses RatioUds with invariant culture, so a point is the decimal separator: "0.5" gives
        /// 0.5. Empty or non-numeric text throws inside the try and becomes -1.
        /// </summary>
        double GetQuantityRatio(string formUid)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
            double ratio = 0.0d;

            try
            {
                ratio = Convert.ToDouble(form.DataSources.UserDataSources.Item("RatioUds").ValueEx, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return -1d;
            }

            return ratio;
        }
        /// <summary>
        /// Same parsing as GetQuantityRatio for the ScrpRatio field: "2" gives 2.0 and unparsable
        /// text gives -1.
        /// </summary>
        double GetScrapRatio(string formUid)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
            double ratio = 0.0d;

            try
            {
                ratio = Convert.ToDouble(form.DataSources.UserDataSources.Item("ScrpRatio").ValueEx, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return -1d;
            }

            return ratio;
        }
        /// <summary>
        /// Builds the confirmation text: a heading with both item codes, a blank line, then one
        /// line per row made of four translated parts (code, item code, revision, line number),
        /// another blank line and the continue prompt. For two rows the text has six lines before
        /// the prompt.
        /// </summary>
        string GetBomInfo(string orgItemCode, string newItemCode, List<BillOfMaterialsHeaderData> data)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementInfo"), orgItemCode, newItemCode));
            sb.AppendLine();
            foreach (BillOfMaterialsHeaderData bom in data)
            {
                sb.Append(string.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementCodeInfo"), bom.Code));
                sb.Append(string.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementItemCodeInfo"), bom.ItemCode));
                sb.Append(string.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementRevisionCodeInfo"), bom.RevisionCode));
                sb.AppendLine(string.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementLineNoInfo"), bom.LineNo));
            }
            sb.AppendLine();
            sb.Append(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementContinue"));

            return sb.ToString();
        }
    }
}
