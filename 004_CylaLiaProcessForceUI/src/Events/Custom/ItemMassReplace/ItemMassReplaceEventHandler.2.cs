/*
 * Drives the form of type DORBEFEN_ItemMassRep, where the user swaps one item for another across
 * many bills of materials. Picking the original item from a choose-from-list fills its default
 * revision and loads every BOM row that uses it as component, co-product or scrap into data table
 * BomsDt, which matrix BomMtx shows. The three check boxes mark or unmark rows by type. Pressing
 * item "1" validates the input, asks for confirmation and runs the mass update, then opens a
 * summary form. The flags originalItemCodeChanging and newItemCodeChanging carry state from the
 * choose-from-list handler to OnDataSelectionAfter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemMassReplace
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_ItemMassRep")]
    partial class ItemMassReplaceEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs only for item "1". It reads both item codes, both revisions and the two ratios from
        /// user data sources, then lets BillOfMaterialsMassUpdater.ValidateItems pick one
        /// ValidationResult. Each failure result maps to one status-bar message.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "1")
            {
                var originalItemCode = form.DataSources.UserDataSources.Item("OrgItmUds").ValueEx;
                var newItemCode = form.DataSources.UserDataSources.Item("NewItmUds").ValueEx;
                var originalItemRevision = form.DataSources.UserDataSources.Item("OrgRev").ValueEx;
                var originalItemRevisionName = form.DataSources.UserDataSources.Item("OrgRevDsc").ValueEx;
                var newItemRevision = form.DataSources.UserDataSources.Item("NewRev").ValueEx;
                var newItemRevisionName = form.DataSources.UserDataSources.Item("NewRevDsc").ValueEx;
                // The ratio readers return -1 when the text does not parse, so bad input reaches
                // ValidateItems as a negative number rather than as an exception.
                double quantityRatio = GetQuantityRatio(FormUID);
                double scrapRatio = GetScrapRatio(FormUID);

                ValidationResult validationResult = BillOfMaterialsMassUpdater.ValidateItems(originalItemCode, newItemCode, originalItemRevision,
                    newItemRevision,
                    quantityRatio, scrapRatio);

                switch (validationResult)
                {
                    case ValidationResult.Success:
                        var bomMatrix = form.Items.Item("BomMtx").Specific as Matrix;
                        // Copies check-box edits made in the grid back into BomsDt.
                        // GetSelectedBoms reads the data table, not the matrix, so without this
                        // step selections made since the last load would be missed.
                        bomMatrix.FlushToDataSource();
                        var boms = BillOfMaterialsMassUpdater.GetSelectedBoms(form.DataSources.DataTables.Item("BomsDt"));

                        // When nothing is selected, no update and no confirmation happen; the
                        // message is shown with the original item code.
                        if (boms.Count == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_NoBillOfMaterialsSelectedError", originalItemCode);
                            break;
                        }

                        // A check box counts as set only when its bound value, trimmed, is exactly
                        // "Y".
                        var changeItemCodes = form.DataSources.UserDataSources.Item("chkItmUds").Value.Trim() == "Y";
                        var changeCoProducts = form.DataSources.UserDataSources.Item("chkCopUds").Value.Trim() == "Y";
                        var changeScraps = form.DataSources.UserDataSources.Item("chkScrUds").Value.Trim() == "Y";

                        // Button 1 is "Yes" and is also the default button, so a return value of 1
                        // means the user confirmed. Any other answer leaves the BOMs untouched.
                        if (ConnectionHolder.Application.MessageBox(GetBomInfo(originalItemCode, newItemCode, boms),
                                1,
                                Core.Translations.Translation.GetTranslatedMessage("Yes"),
                                Core.Translations.Translation.GetTranslatedMessage("No")) == 1)
                        {
                            // The update results are stored in SummaryData before the summary form
                            // is dispatched and loaded, so this order must be kept.
                            ItemMassReplaceSummaryForm.SummaryData =  BillOfMaterialsMassUpdater.UpdateBoms(boms, newItemCode, newItemRevision, quantityRatio, scrapRatio, changeItemCodes, changeCoProducts, changeScraps);
                            FormDispatcher.Dispatch("DORBEFEN_IMRS_Init").LoadForm();
                        }
                        break;
                    case ValidationResult.InvalidOriginalItemCodeError:
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_InvalidOrgItemCodeError");
                        break;
                    case ValidationResult.InvalidNewItemCodeError:
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_InvalidNewItemCodeError");
                        break;
                    case ValidationResult.ItemsAreTheSameError:
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_ItemsTheSameError");
                        break;
                    case ValidationResult.InvalidQuantityRatio:
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_InvalidRatioError");
                        break;
                    case ValidationResult.NoDefaultWarehouseForNewItem:
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_NewItemDoesNotHaveADefaultWarehouseCode");
                        break;
                    // Any other validation result shows no message but still falls through to the
                    // bubble suppression below.
                    default:
                        break;
                }
                // Runs for every outcome, success included, so the platform's own handling of item
                // "1" never follows this handler.
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Sets the selection flag in column 1 of BomsDt to "Y" or "N" on each row whose column 2
        /// holds the given component type, then reloads the matrix. For example, a column 2 value
        /// of "coproduct" with componentsReplace Coproduct matches because the parse ignores case.
        /// </summary>
        void SelectUnselectProduct(Form form, bool value, ComponentsReplace componentsReplace)
        {
            var boms = form.DataSources.DataTables.Item("BomsDt");
            var checkValue = value ? "Y" : "N";
            var rowCount = boms.Rows.Count;
            try
            {
                // The form stays frozen while rows change. The finally block always unfreezes it,
                // even when Enum.Parse throws.
                form.Freeze(true);

                for (int i = 0; i < rowCount; i++)
                {
                    // Columns are addressed by position: 1 is the selection flag and 2 is the
                    // component type name.
                    var replaceComponentType = boms.Columns.Item(2).Cells.Item(i).Value;

                    // Enum.Parse throws when column 2 holds text that is no member of
                    // ComponentsReplace, which ends the loop early.
                    if ((ComponentsReplace)Enum.Parse(typeof(ComponentsReplace), replaceComponentType, true) == componentsReplace)
                    {
                        boms.Columns.Item(1).Cells.Item(i).Value = checkValue;
                    }
                }
                (form.Items.Item("BomMtx").Specific as Matrix).LoadFromDataSource();
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// First brings a linked form forward if one is recorded, then handles the three type check
        /// boxes on this form.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // msFormUid holds the UID of another form tied to this one, or is empty.
            var msFormUid = form.DataSources.UserDataSources.Item("msFormUid").Value;
            if (!string.IsNullOrEmpty(msFormUid))
            {
                try
                {
                    // The linked form is only brought to the front; the check-box branches below
                    // still operate on this form.
                    ConnectionHolder.Application.Forms.Item(msFormUid).Select();
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {
                    // If selecting the recorded form fails, its UID is cleared so later presses
                    // stop trying it.
                    form.DataSources.UserDataSources.Item("msFormUid").Value = string.Empty;
                }
            }
            if (itemEvent.ItemUID == "chkItems")
            {
                // After the press, the bound value already holds the box's new state, and that
                // state is copied to every Item row.
                var currentCheck = form.DataSources.UserDataSources.Item("chkItmUds").Value.Trim() == "Y";
                SelectUnselectProduct(form, currentCheck, ComponentsReplace.Item);
            }
            if (itemEvent.ItemUID == "chkCoProd")
            {
                var currentCheck = form.DataSources.UserDataSources.Item("chkCopUds").Value.Trim() == "Y";
                SelectUnselectProduct(form, currentCheck, ComponentsReplace.Coproduct);
            }
            if (itemEvent.ItemUID == "chkScrp")
            {
                var currentCheck = form.DataSources.UserDataSources.Item("chkScrUds").Value.Trim() == "Y";
                SelectUnselectProduct(form, currentCheck, ComponentsReplace.Scrap);
            }
        }

        /// <summary>
        /// Returns true when GetBillOfMaterialCode returns at least one record for the item. The
        /// using block disposes the record set on both returns.
        /// </summary>
        private bool IsItemBillOfMaterials(string itemCode)
        {
            using (var rs = ItemUtils.Technology.GetBillOfMaterialCode("", itemCode))
            {
                if (rs.RecordCount == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Handles link arrows in BomMtx. Both the item code and the revision of the clicked row
        /// are read first, whatever the column.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID.Equals("BomMtx"))
            {
                Matrix msMatrix = (itemEvent.CurrentForm.Items.Item("BomMtx").Specific as Matrix);
                var index = itemEvent.Row;
                var ItmCode = ((msMatrix.Columns.Item("ItmCodeCol").Cells.Item(index).Specific as EditText)).Value;
                var Revision = ((msMatrix.Columns.Item("RevCodeCol").Cells.Item(index).Specific as EditText)).Value;

                if (itemEvent.ColUID.Equals("ItmCodeCol"))
                {
                    // For an item without a BOM nothing opens and the event bubbles, so the
                    // platform's default link action runs.
                    if (IsItemBillOfMaterials(ItmCode))
                    {
                        FormOpener.OpenBillOfMaterials(ItmCode, Revision);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                else if (itemEvent.ColUID.Equals("RevCodeCol"))
                {
                    // Opens item details but does not stop bubbling, unlike the item-code branch.
                    FormOpener.OpenItemDetails(ItmCode);
                }
            }
        }

        /// <summary>
        /// Empty override, so form load needs no extra work here.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Fills the revision combos just before a click and handles the four link buttons. The
        /// combo block and the link block are separate if-chains.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent) 
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "RevItmTbx")
            {
                Form currentForm = itemEvent.CurrentForm;
                ComboBox comboBox = (ComboBox)currentForm.Items.Item("RevItmTbx").Specific;

                // The combo is cleared first so it lists only the revisions of the item chosen
                // now, with empty descriptions.
                UITools.ClearComboBox(comboBox);

                string originalItemCode = currentForm.DataSources.UserDataSources.Item("OrgItmUds").Value.Trim();

                foreach (var kvp in GetAvailbleRevisions(originalItemCode))
                    comboBox.ValidValues.Add(kvp, "");
            }
            else if (itemEvent.ItemUID == "RevNItmTbx")
            {
                Form currentForm = itemEvent.CurrentForm;
                ComboBox comboBox = (ComboBox)currentForm.Items.Item("RevNItmTbx").Specific;
                UITools.ClearComboBox(comboBox);

                string newItemCode = currentForm.DataSources.UserDataSources.Item("NewItmUds").Value.Trim();

                foreach (var kvp in GetAvailbleRevisions(newItemCode))
                    comboBox.ValidValues.Add(kvp, "");
            }

            // With a revision chosen and a BOM present, the BOM opens and bubbling stops. With no
            // revision, an error shows and bubbling stops. With a revision but no BOM, the default
            // link action runs.
            if (itemEvent.ItemUID.Equals("OrgLnk"))
            {
                string Revision = form.DataSources.UserDataSources.Item("OrgRev").ValueEx;

                if (!string.IsNullOrEmpty(Revision))
                {
                    var ItmCode = form.DataSources.UserDataSources.Item("OrgItmUds").ValueEx;
                    if (IsItemBillOfMaterials(ItmCode))
                    {
                        FormOpener.OpenBillOfMaterials(ItmCode, Revision);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                else
                {
                    var message = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ITEM_MASS_REPLACE_REVISION_MISSING");
                    ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                    return;
                }
            }
            else if (itemEvent.ItemUID.Equals("NewLnk"))
            {
                string Revision = form.DataSources.UserDataSources.Item("NewRev").ValueEx;

                if (!string.IsNullOrEmpty(Revision))
                {
                    var ItmCode = form.DataSources.UserDataSources.Item("NewItmUds").ValueEx;
                    if (IsItemBillOfMaterials(ItmCode))
                    {
                        FormOpener.OpenBillOfMaterials(ItmCode, Revision);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                else
                {
                    var message = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ITEM_MASS_REPLACE_REVISION_MISSING");
                    ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                    return;
                }
            }
            else if (itemEvent.ItemUID.Equals("OrgRevLnk"))
            {
                // Opens item details only when a revision is chosen. Otherwise the click bubbles
                // unchanged.
                if (!string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("OrgRev").ValueEx))
                {
                    FormOpener.OpenItemDetails(form.DataSources.UserDataSources.Item("OrgItmUds").ValueEx);
                    SetBubbleEvent(false);
                    return;
                }
            }
            else if (itemEvent.ItemUID.Equals("NewRevLnk"))
            {
                if (!string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("NewRev").ValueEx))
                {
                    FormOpener.OpenItemDetails(form.DataSources.UserDataSources.Item("NewItmUds").ValueEx);
                    SetBubbleEvent(false);
                    return;
                }
            }
        }
        /// <summary>
        /// For the original revision combo, this stores the revision name and rebuilds the BOM list
        /// for the chosen revision. For the new revision combo, it only stores the revision name.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) 
        {
            if(itemEvent.ItemUID == "RevItmTbx")
            {
                Form currentForm = itemEvent.CurrentForm;
                string revision = currentForm.DataSources.UserDataSources.Item("OrgRev").Value.Trim();
                string originalItemCode = currentForm.DataSources.UserDataSources.Item("OrgItmUds").Value.Trim();
                string revName = ItemUtils.GetRevisionName(originalItemCode, revision);
                currentForm.DataSources.UserDataSources.Item("OrgRevDsc").Value = revName;

                List<BillOfMaterialsHeaderData> data = new List<BillOfMaterialsHeaderData>();
                // Rows are appended in the order Item, Co-product, Scrap, so the grid groups them
                // by type.
                data.AddRange(BillOfMaterialsMassUpdater.GetBomData(originalItemCode, revision, ComponentsReplace.Item));
                data.AddRange(BillOfMaterialsMassUpdater.GetBomData(originalItemCode, revision, ComponentsReplace.Coproduct));
                data.AddRange(BillOfMaterialsMassUpdater.GetBomData(originalItemCode, revision, ComponentsReplace.Scrap));

                string defaultRevisionName = string.Empty;
                var defaultRevision = ItemUtils.ItemDetails.GetDefaultRevisionForItem(string.Empty, originalItemCode, out defaultRevisionName);

                // With no matching BOMs, the original item description is cleared and the grid is
                // emptied, so no rows from an earlier revision stay selectable.
                if (data.Count == 0)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_NoBillOfMaterialsMatchesConditionsInfo", originalItemCode);
                    
                    currentForm.DataSources.UserDataSources.Item("OrgDscUds").ValueEx =  string.Empty;

                    var bomDataTable = (currentForm.DataSources.DataTables.Item("BomsDt"));
                    bomDataTable.Rows.Clear();

                    (currentForm.Items.Item("BomMtx").Specific as Matrix).LoadFromDataSource();
                }
                else
                {
                    bool changeItemCodes = currentForm.DataSources.UserDataSources.Item("chkItmUds").Value.Trim() == "Y";
                    bool changeCoProducts = currentForm.DataSources.UserDataSources.Item("chkCopUds").Value.Trim() == "Y";
                    bool changeScraps = currentForm.DataSources.UserDataSources.Item("chkScrUds").Value.Trim() == "Y";

                    // The current check-box states are passed along with the rows.
                    BillOfMaterialsMassUpdater.SetDataTable(data, currentForm.DataSources.DataTables.Item("BomsDt"), changeItemCodes, changeCoProducts, changeScraps);
                    (currentForm.Items.Item("BomMtx").Specific as Matrix).LoadFromDataSource();
                }
            }

            // The new item's revision does not change which BOMs are listed, because the list
            // depends only on the original item and revision.
            if (itemEvent.ItemUID == "RevNItmTbx")
            {
                Form currentForm = itemEvent.CurrentForm;
                string revision = currentForm.DataSources.UserDataSources.Item("NewRev").Value.Trim();
                string originalItemCode = currentForm.DataSources.UserDataSources.Item("NewItmUds").Value.Trim();
                string revName = ItemUtils.GetRevisionName(originalItemCode, revision);
                currentForm.DataSources.UserDataSources.Item("NewRevDsc").Value = revName;
            }
        }

        /// <summary>
        /// Keeps only the keys of the revision list that ItemDetails returns, which are what the
        /// combos show.
        /// </summary>
        private List<string> GetAvailbleRevisions(string itemcode)
        {
            return ItemUtils.ItemDetails.GetListOfRevisonsForItem(string.Empty, itemcode).Select(kvp => kvp.Key).ToList();
        }

        /// <summary>
        /// Does nothing when SelectedObjects is null. Only the first selected row, index 0, is
        /// used, even if several were picked.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) 
        {
            IChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            DataTable oDataTable = oCFLEvento.SelectedObjects;

            if (oDataTable != null)
            {
                Form currentForm = itemEvent.CurrentForm;

                if (oCFLEvento.ChooseFromListUID == "CFL_OrgItemCode")
                {
                    // Tells OnDataSelectionAfter that the next revision picked in the data
                    // selector belongs to the original item.
                    originalItemCodeChanging = true;

                    string selectedItemCode = oDataTable.GetValue("ItemCode", 0);
                    // The BOM list is built for the default revision given by GetDefaultRevsion.
                    // The revision shown on the form comes from GetDefaultRevisionForItem.
                    var defaultRevision = BillOfMaterialsMassUpdater.GetDefaultRevsion(selectedItemCode);

                    List<BillOfMaterialsHeaderData> data = new List<BillOfMaterialsHeaderData>();
                    data.AddRange(BillOfMaterialsMassUpdater.GetBomData(selectedItemCode, defaultRevision, ComponentsReplace.Item));
                    data.AddRange(BillOfMaterialsMassUpdater.GetBomData(selectedItemCode, defaultRevision, ComponentsReplace.Coproduct));
                    data.AddRange(BillOfMaterialsMassUpdater.GetBomData(selectedItemCode, defaultRevision, ComponentsReplace.Scrap));

                    string defaultRevisionName = string.Empty;
                    var revisionCode = ItemUtils.ItemDetails.GetDefaultRevisionForItem(string.Empty, selectedItemCode, out defaultRevisionName);

                    currentForm.DataSources.UserDataSources.Item("OrgRev").ValueEx = revisionCode;
                    currentForm.DataSources.UserDataSources.Item("OrgRevDsc").ValueEx = defaultRevisionName;

                    // With no BOMs found, the item code is still kept, but its description is
                    // cleared and the grid emptied.
                    if (data.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemMassRep_NoBillOfMaterialsMatchesConditionsInfo", selectedItemCode);
                        
                        currentForm.DataSources.UserDataSources.Item("OrgItmUds").ValueEx = selectedItemCode;
                        currentForm.DataSources.UserDataSources.Item("OrgDscUds").ValueEx = string.Empty;
                        
                        var bomDataTable = (currentForm.DataSources.DataTables.Item("BomsDt"));
                        bomDataTable.Rows.Clear();
                        
                        (currentForm.Items.Item("BomMtx").Specific as Matrix).LoadFromDataSource();
                    }
                    else
                    {
                        
                        currentForm.DataSources.UserDataSources.Item("OrgItmUds").ValueEx = selectedItemCode;
                        currentForm.DataSources.UserDataSources.Item("OrgDscUds").ValueEx = Core.DI.Tools.ItemUtils.GetItemName(string.Empty, selectedItemCode);
                        
                        bool changeItemCodes = currentForm.DataSources.UserDataSources.Item("chkItmUds").Value.Trim() == "Y";
                        bool changeCoProducts = currentForm.DataSources.UserDataSources.Item("chkCopUds").Value.Trim() == "Y";
                        bool changeScraps = currentForm.DataSources.UserDataSources.Item("chkScrUds").Value.Trim() == "Y";

                        BillOfMaterialsMassUpdater.SetDataTable(data, currentForm.DataSources.DataTables.Item("BomsDt"), changeItemCodes, changeCoProducts, changeScraps);
                        (currentForm.Items.Item("BomMtx").Specific as Matrix).LoadFromDataSource();
                    }
                }
                else if (oCFLEvento.ChooseFromListUID == "CFL_NewItemCode")
                {
                    // Tells OnDataSelectionAfter that the next revision picked belongs to the new
                    // item.
                    newItemCodeChanging = true;

                    string selectedItemCode = oDataTable.GetValue("ItemCode", 0);

                    currentForm.DataSources.UserDataSources.Item("NewItmUds").ValueEx = selectedItemCode;
                    currentForm.DataSources.UserDataSources.Item("NewDscUds").ValueEx = Core.DI.Tools.ItemUtils.GetItemName(string.Empty, selectedItemCode);

                    string defaultRevisionName = string.Empty;
                    var revisionCode = ItemUtils.ItemDetails.GetDefaultRevisionForItem(string.Empty, selectedItemCode, out defaultRevisionName);
                    currentForm.DataSources.UserDataSources.Item("NewRev").ValueEx = revisionCode;
                    currentForm.DataSources.UserDataSources.Item("NewRevDsc").ValueEx = defaultRevisionName;
                }

                // Runs after either list, so the form ends in OK mode whatever data sources
                // changed above.
                currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        /// <summary>
        /// Applies a revision chosen in the data selector. It acts only while
        /// DataSelectorHolder.FormUid is set and the target form has this form type. Only the entry
        /// with the lowest key is used, and its "Code" and "Description" fill the revision fields.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_ItemMassRep")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        var row = data[data.Keys[0]];
                        var code = (string)row["Code"];
                        var description = (string)row["Description"];

                        // The original-item flag is checked first. If both flags are set, only the
                        // original item is served and the new-item flag stays set for the next
                        // selection.
                        if (originalItemCodeChanging)
                        {
                            form.DataSources.UserDataSources.Item("OrgRev").ValueEx = code;
                            form.DataSources.UserDataSources.Item("OrgRevDsc").ValueEx = description;
                            // The flag is known to be true here, so negating it resets it to
                            // false.
                            originalItemCodeChanging = !originalItemCodeChanging;
                        }
                        else if (newItemCodeChanging)
                        {
                            form.DataSources.UserDataSources.Item("NewRev").ValueEx = code;
                            form.DataSources.UserDataSources.Item("NewRevDsc").ValueEx = description;
                            newItemCodeChanging = !newItemCodeChanging;
                        }

                        // The selector form and holder are disposed only when some data arrived.
                        // An empty selection leaves them open.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
                catch (Exception e)
                {
                    // A missing key or a non-string value in the row ends up here and is
                    // registered rather than thrown.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
        }

        /// <summary>
        /// Routes only events of form type DORBEFEN_ItemMassRep to this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemMassRep";
        }

        /// <summary>
        /// Parses RatioUds with the invariant culture, so "1.5" gives 1.5 whatever the user's
        /// locale. Text that does not parse, such as "abc", gives -1.
        /// </summary>
        private double GetQuantityRatio(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            var returnValue = 0.0;
            try
            {
                returnValue = Convert.ToDouble(form.DataSources.UserDataSources.Item("RatioUds").ValueEx, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return -1;
            }
            return returnValue;
        }

        /// <summary>
        /// Same parsing for ScrpRatio, again with -1 as the result for text that does not parse.
        /// </summary>
        private double GetScrapRatio(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            var returnValue = 0.0;
            try
            {
                returnValue = Convert.ToDouble(form.DataSources.UserDataSources.Item("ScrpRatio").ValueEx, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return -1;
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the confirmation text. It holds a header with both item codes, a blank line, then
        /// one line per selected BOM from four translated fragments. Only the fourth fragment ends
        /// the line. A blank line and the continue prompt close the text, so two BOMs give header,
        /// blank line, two BOM lines, blank line, prompt.
        /// </summary>
        private string GetBomInfo(string orgItemCode, string newItemCode, List<BillOfMaterialsHeaderData> data)
        {
            var builder = new StringBuilder();

            builder.AppendLine(string.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementInfo"), orgItemCode, newItemCode));
            builder.AppendLine();

            foreach (var bom in data)
            {
                builder.Append(string.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementCodeInfo"), bom.Code));
                builder.Append(string.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementItemCodeInfo"), bom.ItemCode));
                builder.Append(string.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementRevisionCodeInfo"), bom.RevisionCode));
                builder.AppendLine(string.Format(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementLineNoInfo"), bom.LineNo));
            }
            builder.AppendLine();
            builder.Append(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassRep_ReplacementContinue"));

            return builder.ToString();
        }
    }
}
