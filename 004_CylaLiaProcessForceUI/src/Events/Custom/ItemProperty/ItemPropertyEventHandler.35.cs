/*
 * Handles the item property form ("DORBEFEN_ItemPrp"). Link buttons open related master data
 * forms, the word matrix gets codes from a filtered choose-from-list, picking a group refills the
 * subgroup combo, and changed controls refresh the form. Most handlers follow one pattern: create
 * an empty item property document with UdoFactoryClass, copy the current form state into it with
 * LoadFromForm, change it, and write it back with LoadToForm. A "Load" user data source works as a
 * counter that cancels matrix loads while it is above zero. When the form enters Add or Find mode,
 * the group and subgroup combos are refilled or emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SAPbouiCOM;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Forms;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Standard;
using CylaLia.ProcessForce.UI.Forms.Util;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Only the items listed in controlsToValidate start the refresh in OnValidateAfter, and
        /// the resize layout is loaded once when the handler is built.
        /// </summary>
        public ItemPropertyEventHandler() {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");

            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            // Both link buttons open the group master data form by U_GrpCode, so the subgroup link
            // also lands on the group.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk") {
                Form form = itemEvent.CurrentForm;
                API.Documents.ItemProperty.IItemProperty mItemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemProperty) as API.Documents.ItemProperty.IItemProperty;
                (mItemProperty as UIUDOBean).LoadFromForm(form);

                // With no group code the event bubbles on and the default link behaviour runs;
                // otherwise SetBubbleEvent(false) stops it after the form has been opened.
                if (!string.IsNullOrEmpty(mItemProperty.U_GrpCode)) {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_30", mItemProperty.U_GrpCode, true);
                    this.SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol") {
                try {
                    Form form = itemEvent.CurrentForm;
                    API.Documents.ItemProperty.IItemProperty mItemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemProperty) as API.Documents.ItemProperty.IItemProperty;
                    (mItemProperty as UIUDOBean).LoadFromForm(form);
                    mItemProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                    // GetWordCode turns the row's U_WordCode into the table's Code key; if that
                    // comes back empty, no form is opened.
                    string wordCode = GetWordCode(mItemProperty.Words.U_WordCode);
                    if (!string.IsNullOrEmpty(wordCode)) {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                    }
                }
                catch (Exception) {
                    throw;
                }
                finally {
                    // Placed in finally, so the default link handling is suppressed even when an
                    // exception is rethrown.
                    this.SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) {
            Form form = itemEvent.CurrentForm;
            try {
                // Counter: a value of 1 cancels this one matrix load and is stored as 0, so the
                // next load runs. If the data source is missing or its value is not numeric, the
                // exception is swallowed and the load goes ahead.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0) {
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception) {
                //ignore;
                return;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode") {
                // The conditions are set again before each opening, so the list only offers
                // records with U_ItemProp = "Y".
                form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "grpCodCmb") {
                Form form = itemEvent.CurrentForm;
                try {
                    // Freezing stops redraws during the update, and finally unfreezes the form
                    // even when an exception is rethrown.
                    form.Freeze(true);
                    ComboBox cmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox cmbSub = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    if (!string.IsNullOrEmpty(cmb.Selected.Value)) {
                        // The subgroup choices are rebuilt for the selected group, and
                        // U_SubGrpLineNo is reset to 0 so that a subgroup from the previous group
                        // is not kept.
                        ItemPropertyTools.SetSubgroupValidValues(cmb.Selected.Value, cmbSub);
                        API.Documents.ItemProperty.IItemProperty mItemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemProperty) as API.Documents.ItemProperty.IItemProperty;
                        (mItemProperty as UIUDOBean).LoadFromForm(form);
                        mItemProperty.U_SubGrpLineNo = 0;
                        (mItemProperty as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception) {
                    throw;
                }
                finally {
                    form.Freeze(false);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            // Only a changed value in a listed control triggers the round trip, which rewrites the
            // form from the document's view of its data.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID)) {

                Form form = itemEvent.CurrentForm;
                API.Documents.ItemProperty.IItemProperty mItemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemProperty) as API.Documents.ItemProperty.IItemProperty;
                try {
                    form.Freeze(true);
                    (mItemProperty as UIUDOBean).LoadFromForm(form);
                    (mItemProperty as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex) {
                    // The error appears on the status bar and the handler returns; finally still
                    // unfreezes the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                    return;
                }
                finally {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            Item boxItem = items.Item("iprWrdRct");
            Item msgItem = items.Item("iprWrdMtx");
            try {
                // The frame is kept 10 larger than the matrix in each dimension, so a 300×200
                // matrix gives a 310×210 rectangle.
                boxItem.Height = msgItem.Height + 10;
                boxItem.Width = msgItem.Width + 10;
            }
            finally {
                // COM wrappers are released in reverse order of acquisition, and this also happens
                // if a size assignment throws.
                Memory.ReleaseComObject(msgItem);
                Memory.ReleaseComObject(boxItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            Form form = itemEvent.CurrentForm;

            if (cflEvent.SelectedObjects != null) {
                API.Documents.ItemProperty.IItemProperty mItemProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemProperty) as API.Documents.ItemProperty.IItemProperty;
                (mItemProperty as UIUDOBean).LoadFromForm(form);
                if (cflEvent.ChooseFromListUID == "CFL_WordCode") {
                    for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++) {
                        string wordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0) {
                            mItemProperty.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                        }
                        else {
                            mItemProperty.Words.Add();
                        }
                        mItemProperty.Words.U_WordCode = wordCode;
                    }
                    (mItemProperty as UIUDOBean).LoadToForm(form);
                    // Add mode is kept; any other mode switches to Update so the new codes can be
                    // saved.
                    if (form.Mode != BoFormMode.fm_ADD_MODE) {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent) {
            // Menu "1282" (Add): the group combo is refilled and the subgroup combo is emptied
            // until a group is chosen.
            if (menuEvent.MenuUID == "1282") { // Add
                Form form = menuEvent.CurrentForm;
                try {
                    if (form.Items.Count > 0) {
                        ComboBox cmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox cmbSub = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (cmb != null && cmbSub != null) {
                            ItemPropertyTools.SetGroupValidValues(cmb);

                            // Values are removed by index from last to first, so the remaining
                            // indices stay valid; removing from the front upward would skip
                            // entries.
                            for (int i = cmbSub.ValidValues.Count; i > 0; i--) {
                                cmbSub.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                }
                catch (Exception) {
                    throw;
                }
            }
            else if (menuEvent.MenuUID == "1281") { // Find
                // Menu "1281" (Find): both combos are emptied.
                Form form = menuEvent.CurrentForm;
                try {
                    ComboBox cmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox cmbSub = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    if (cmb != null && cmbSub != null) {
                        for (int i = cmb.ValidValues.Count; i > 0; i--) {
                            cmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                        for (int i = cmbSub.ValidValues.Count; i > 0; i--) {
                            cmbSub.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                    }
                }
                catch (Exception) {
                    throw;
                }
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent) {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            // Events from any other form type are ignored by this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent) {
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        #region Additional methods

        public void InitializeFormResizeInfo() {
            // The path is relative to the process's current working directory, so the layout file
            // is found only when the program runs from its install folder.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
        }

        /// <summary>
        /// Empty input returns empty without querying, and no matching record also gives empty.
        /// </summary>
        private string GetWordCode(string wordCode) {
            if (string.IsNullOrEmpty(wordCode)) return string.Empty;

            QueryManager query = new QueryManager();
            query.SimpleTableName = "@DORBEFEN_OWRD";
            query.SetSimpleResultFields("Code");
            query.SetSimpleWhereFields("U_WordCode");

            // Reads Code from @DORBEFEN_OWRD where U_WordCode equals the input, and returns the
            // first record's value.
            using (var rs = query.ExecuteSimpleParameters("", wordCode)) {
                if (rs.RecordCount == 0) return string.Empty;
                return rs.Fields.Item("Code").Value;
            }
        }
        private Conditions SetCflConditions() {
            try {
                Conditions cfl_Conditions = new Conditions();
                Condition cfl_Condition = cfl_Conditions.Add();


                // A single bracketed condition: U_ItemProp equals "Y".
                cfl_Condition.BracketOpenNum = 1;
                cfl_Condition.Alias = "U_ItemProp";
                cfl_Condition.Operation = BoConditionOperation.co_EQUAL;
                cfl_Condition.CondVal = "Y";
                cfl_Condition.BracketCloseNum = 1;

                return cfl_Conditions;
            }
            catch (Exception) {
                throw;
            }
        }
        #endregion
    }
}
