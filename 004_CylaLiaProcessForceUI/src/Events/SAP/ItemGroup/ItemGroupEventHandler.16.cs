/*
 * Handles SAP Business One item events for forms of type "63", working against the OITB DB data
 * source plus a set of extra controls and user data sources. On form load it checks for the
 * U_InspDays user data source. When that is missing, it runs the form updater and the binding
 * helpers; in every case it then lays the controls out in rows and rebuilds the price-list combo.
 * Before-press handlers on three link items open a template master-data form, taking the template
 * code from a user data source or from OITB according to an inherit flag. After-press,
 * combo-select and choose-from-list handlers keep controls in step: inherit checkboxes switch
 * bindings, date checkboxes exclude each other, and editability follows the chosen values. Many
 * handlers make their changes between Freeze(true) and Freeze(false) and release the COM objects
 * they took in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.BatchTreacebility;
using CylaLia.ProcessForce.API.UI.MenuHandlers.SAP;
using CylaLia.ProcessForce.Events;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using SAPbouiCOM;
using Items=SAPbouiCOM.Items;
using CylaLia.ProcessForce.API.Core;
using H = CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper;
using DataSource = SAPbouiCOM.DataSource;


namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup {
    using Tools = CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.DI.Tools;

    /// <summary>
    /// The attribute and HandleEvent both key on form type "63". HandleEvent returns true only when
    /// FormTypeEx equals "63".
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent {
        /// <summary>
        /// ItemsToValidate is inherited and is set to an empty list here; nothing in this class
        /// adds entries to it.
        /// </summary>
        public ItemGroupEventHandler() {
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// Handles three link items the same way. It reads an inherit flag from OITB row 0 and
        /// takes the template code from a user data source when the flag is "Y", or from the OITB
        /// column otherwise. It opens the matching master-data form when the code is not empty,
        /// then cancels the press. The third check is a separate if, but since ItemUID has one
        /// value at most one branch runs.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "ExETnk") {
                var frm = itemEvent.CurrentForm;
                var dbsrc = frm.DataSources.DBDataSources.Item("OITB");
                string templateId = string.Empty;
                // Example: U_Inherit "Y" reads the code from user data source U_ExpTmpl, while
                // "N", empty or any other value reads OITB column U_ExpTmpl at offset 0. Both the
                // flag and the code are trimmed, so surrounding spaces change neither the
                // comparison nor the code used.
                if (dbsrc.GetValue("U_Inherit", 0).Trim() == "Y") {
                    templateId = frm.DataSources.UserDataSources.Item("U_ExpTmpl").Value.Trim();
                } else {
                    templateId = dbsrc.GetValue("U_ExpTmpl", 0).Trim();
                }

                // An empty or whitespace-only code opens nothing, but the press is still cancelled
                // just below.
                if (!string.IsNullOrEmpty(templateId)) {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", templateId, ObjectTypes.PF_EXPORT_EXTERNAL, false);
                }
                // Setting bubble to false stops SAP Business One from running its own handling of
                // this press, even when no form was opened.
                SetBubbleEvent(false);
            } else if (itemEvent.ItemUID == "btmTmpLb") {
                Form frm = itemEvent.CurrentForm;
                DBDataSource dbsrc = frm.DataSources.DBDataSources.Item("OITB");
                string templateId = string.Empty;
                // Same pattern for the batch template: U_InheritBatch "Y" selects user data source
                // U_BtchTmpl, otherwise OITB column U_BtchTmpl. The form opened is DORBEFEN_68
                // with the traceability template object type.
                if (dbsrc.GetValue("U_InheritBatch", 0).Trim() == "Y") {
                    templateId = frm.DataSources.UserDataSources.Item("U_BtchTmpl").Value.Trim();
                } else {
                    templateId = dbsrc.GetValue("U_BtchTmpl", 0).Trim();
                }

                if (!string.IsNullOrEmpty(templateId)) {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_68", templateId, ObjectTypes.TRACIBILITY_TEMPLATE, false);
                }
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "serTmpLb") {
                Form frm = itemEvent.CurrentForm;
                DBDataSource dbsrc = frm.DataSources.DBDataSources.Item("OITB");
                string templateId = string.Empty;
                // Same pattern for the serial template: U_InheritSerial "Y" selects user data
                // source U_SrlTmpl, otherwise OITB column U_SrlTmpl. The form opened is
                // DORBEFEN_69 with the serial number template object type.
                if (dbsrc.GetValue("U_InheritSerial", 0).Trim() == "Y") {
                    templateId = frm.DataSources.UserDataSources.Item("U_SrlTmpl").Value.Trim();
                } else {
                    templateId = dbsrc.GetValue("U_SrlTmpl", 0).Trim();
                }

                if (!string.IsNullOrEmpty(templateId)) {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_69", templateId, ObjectTypes.PF_SERIAL_NUMBER_TEMPLATE, false);
                }
                SetBubbleEvent(false);
            }
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            // Pane switching runs first for every pressed item. Only DORBEFEN_Tab changes anything in
            // it.
            SwitchPanel(ref itemEvent);

            // The checkbox state after the press picks the direction: checked calls BindBatch with
            // Bind, unchecked calls it with UnBind, both for the OITB source. HSerCbx, HierSCbx,
            // HierQCbx and HierCbx below follow the same rule, each with its own helper method.
            if (itemEvent.ItemUID == "HBatCbx") {
                var formBatch = itemEvent.CurrentForm;
                if (((CheckBox) formBatch.Items.Item("HBatCbx").Specific).Checked) {
                    H.BindBatch(H.BindingType.Bind, "OITB", formBatch);
                } else {
                    H.BindBatch(H.BindingType.UnBind, "OITB", formBatch);
                }
            }

            if (itemEvent.ItemUID == "HSerCbx") {
                var frm = itemEvent.CurrentForm;
                if (((CheckBox) frm.Items.Item("HSerCbx").Specific).Checked) {
                    H.BindSerial(H.BindingType.Bind, "OITB", frm);
                } else {
                    H.BindSerial(H.BindingType.UnBind, "OITB", frm);
                }
            }

            // Unlike the other inherit checkboxes, this one uses ItemGroupTools. Checked calls
            // BindUDS with an empty first argument; unchecked calls BindDataSource for OITB.
            if (itemEvent.ItemUID == "HFormCbx") {
                var frm = itemEvent.CurrentForm;
                if (((CheckBox) frm.Items.Item("HFormCbx").Specific).Checked) {
                    ItemGroupTools.BindUDS("", frm);
                } else {
                    ItemGroupTools.BindDataSource("OITB", frm);
                }
            }


            // HierSCbx toggles the batch status binding and HierQCbx below toggles the batch queue
            // binding, both with the checked-to-Bind, unchecked-to-UnBind rule.
            if (itemEvent.ItemUID == "HierSCbx") {
                var formBatch = itemEvent.CurrentForm;
                if (((CheckBox) formBatch.Items.Item("HierSCbx").Specific).Checked) {
                    H.BindBatchStatus(H.BindingType.Bind, "OITB", formBatch);
                } else {
                    H.BindBatchStatus(H.BindingType.UnBind, "OITB", formBatch);
                }
            }

            if (itemEvent.ItemUID == "HierQCbx") {
                var frm = itemEvent.CurrentForm;
                if (((CheckBox) frm.Items.Item("HierQCbx").Specific).Checked) {
                    H.BindBatchQueue(H.BindingType.Bind, "OITB", frm);
                } else {
                    H.BindBatchQueue(H.BindingType.UnBind, "OITB", frm);
                }
            }


            // HierCbx drives H.Bind, the same helper that the item "1" branch further down applies
            // from the stored U_Inherit value.
            if (itemEvent.ItemUID == "HierCbx") {
                var frm = itemEvent.CurrentForm;
                if (((CheckBox) frm.Items.Item("HierCbx").Specific).Checked) {
                    H.Bind(H.BindingType.Bind, "OITB", frm);
                } else {
                    H.Bind(H.BindingType.UnBind, "OITB", frm);
                }
            }

            // ConDateCbx and ExpDateCbx exclude each other: checking one clears the other. Each
            // box's edit field (wpcoEdt here) is enabled when its box is checked and disabled when
            // it is not. Unchecking a box leaves the other box as it is.
            if (itemEvent.ItemUID == "ConDateCbx") {
                var form = itemEvent.CurrentForm;
                var wpcoedt = form.Items.Item("wpcoEdt");
                var chkControl = ((CheckBox) form.Items.Item(itemEvent.ItemUID).Specific);
                var expControl = ((CheckBox) form.Items.Item("ExpDateCbx").Specific);
                if (chkControl.Checked)
                    expControl.Checked = false;
                // If setting Enabled throws, a regular click on btmTmpEt is issued and Enabled is
                // then flipped from its current value. The failed assignment leaves the old value
                // in place, so when that old value differed from the target the flip produces it.
                // Example: a disabled field with the box now checked ends up enabled.
                try {
                    wpcoedt.Enabled = chkControl.Checked;
                } catch {
                    form.Items.Item("btmTmpEt").Click(BoCellClickType.ct_Regular);
                    wpcoedt.Enabled = !wpcoedt.Enabled;
                }
            }

            if (itemEvent.ItemUID == "ExpDateCbx") {
                var form = itemEvent.CurrentForm;
                // Mirror of the ConDateCbx branch. The local named wpcoedt holds wpexEdt here, and
                // checking this box clears ConDateCbx.
                var wpcoedt = form.Items.Item("wpexEdt");
                var chkExpControl = ((CheckBox) form.Items.Item(itemEvent.ItemUID).Specific);
                var chkConControl = ((CheckBox) form.Items.Item("ConDateCbx").Specific);
                if (chkExpControl.Checked)
                    chkConControl.Checked = false;
                try {
                    wpcoedt.Enabled = chkExpControl.Checked;
                } catch {
                    form.Items.Item("btmTmpEt").Click(BoCellClickType.ct_Regular);
                    wpcoedt.Enabled = !wpcoedt.Enabled;
                }
            }

            // Item "1" is the standard OK/Add/Update button of SAP Business One forms. After it is
            // pressed, the general inherit binding is reapplied from the stored U_Inherit value:
            // "N" unbinds, and any other value, empty included, binds.
            if (itemEvent.ItemUID == "1") {
                var frm = itemEvent.CurrentForm;
                if (frm.DataSources.DBDataSources.Item("OITB").GetValue("U_Inherit", 0).Trim() == "N")
                    H.Bind(H.BindingType.UnBind, "OITB", frm);
                else
                    H.Bind(H.BindingType.Bind, "OITB", frm);
            }

            // BCrtecom becomes editable in every form mode (mode mask -1) only while btchCrCbx is
            // checked. The catch only rethrows, so the finally still unfreezes the form and
            // releases the COM references on success and on failure.
            if (itemEvent.ItemUID == "btchCrCbx") {
                var frm = itemEvent.CurrentForm;
                frm.Freeze(true);
                Items items = frm.Items;
                var hc = items.Item("btchCrCbx");
                var hcb = ((CheckBox) hc.Specific);
                var gen = items.Item("BCrtecom");
                var cmb = ((ComboBox) gen.Specific);
                try {
                    gen.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, (hcb.Checked) ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                } catch (Exception) {
                    throw;
                } finally {
                    frm.Freeze(false);
                    Tools.Memory.ReleaseComObject(cmb, gen, hcb, hc, items);
                }
            }

            // Checking inhFrmCbx locks both btchCrCbx and BCrtecom. Unchecking it makes btchCrCbx
            // editable and gives BCrtecom the same rule as the btchCrCbx branch: editable only if
            // btchCrCbx is checked. Example: inhFrmCbx off and btchCrCbx off leaves BCrtecom
            // read-only.
            if (itemEvent.ItemUID == "inhFrmCbx") {
                var frm = itemEvent.CurrentForm;
                frm.Freeze(true);
                var items = frm.Items;
                var fa = items.Item("inhFrmCbx");
                var fcb = ((CheckBox) fa.Specific);
                var hc = items.Item("btchCrCbx");
                var hcb = ((CheckBox) hc.Specific);
                var gen = items.Item("BCrtecom");
                var cmb = ((ComboBox) gen.Specific);
                try {
                    if (fcb.Checked) {
                        hc.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        gen.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    } else {
                        hc.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        gen.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, (hcb.Checked) ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                    }
                } catch (Exception) {
                    throw;
                } finally {
                    frm.Freeze(false);
                    Tools.Memory.ReleaseComObject(cmb, gen, hcb, hc, fcb, fa, items);
                }
            }

            // Checking InhDCDType makes both cost combos read-only. Unchecking it makes DCDTypeCmb
            // editable and selects "AC" by value if the combo is empty. The price-list combo is
            // then editable only when the selected type is "PL" or "PN".
            if (itemEvent.ItemUID == "InhDCDType") {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var ichk = items.Item("InhDCDType");
                var chk = (ichk.Specific as CheckBox);
                var itype = items.Item("DCDTypeCmb");
                var cmdType = (itype.Specific as ComboBox);
                var ipl = items.Item("DCDPLIdCmb");
                var cmdPL = (ipl.Specific as ComboBox);
                try {

                    itype.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, chk.Checked ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                    if (!chk.Checked && string.IsNullOrEmpty(cmdType.Value)) {
                        cmdType.Select("AC", BoSearchKey.psk_ByValue);
                    }

                    // With no selection, sel is empty and the price list stays read-only. Example:
                    // unchecked with type "PL" gives mvb_True; unchecked with "AC", or checked
                    // with any type, gives mvb_False.
                    var sel = cmdType.Selected != null ? cmdType.Selected.Value : string.Empty;
                    ipl.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, chk.Checked || (sel != "PL" && sel != "PN") ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                    // Index 0 is the first valid value. After SetCostingControls has run, that is
                    // the entry whose value is "" and whose text says no price list is selected.
                    if (!chk.Checked && string.IsNullOrEmpty(cmdPL.Value)) {
                        cmdPL.Select(0, BoSearchKey.psk_Index);
                    }
                } finally {
                    // Releases every COM reference taken above, the form included; this branch
                    // does not freeze the form.
                    Tools.Memory.ReleaseComObject(cmdPL);
                    Tools.Memory.ReleaseComObject(ipl);
                    Tools.Memory.ReleaseComObject(cmdType);
                    Tools.Memory.ReleaseComObject(itype);
                    Tools.Memory.ReleaseComObject(chk);
                    Tools.Memory.ReleaseComObject(ichk);
                    Tools.Memory.ReleaseComObject(items);
                    Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent) { }

        /// <summary>
        /// Runs only when the ExpEval selection actually changed. The type is read from OITB column
        /// U_ExpTyp rather than from the combo. Only "Q", in any letter case, leaves ExpETmp
        /// usable; any other value clears, locks and disables it.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "ExpEval" && itemEvent.ItemChanged) {
                var ds = itemEvent.CurrentForm.DataSources;
                var dbsrc = ds.DBDataSources.Item("OITB");
                var value = dbsrc.GetValue("U_ExpTyp", 0).Trim();
                try {
                    // The freeze is set inside the try, so the finally unfreezes the form even if
                    // working with ExpETmp throws.
                    itemEvent.CurrentForm.Freeze(true);
                    if (!value.Equals("Q", StringComparison.InvariantCultureIgnoreCase)) {
                        var edtTmpl = (EditText) itemEvent.CurrentForm.Items.Item("ExpETmp").Specific;
                        try {
                            // A failure to clear the template field is ignored, so locking and
                            // disabling still run.
                            edtTmpl.Value = string.Empty;
                        } catch {
                        }
                        // The disabling path clears the value first, then sets the auto-managed
                        // attribute, then sets Enabled to false. The enabling path sets Enabled to
                        // true before the attribute. The mode mask passed in both calls is 1.
                        itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                                                                                            1, BoModeVisualBehavior.mvb_False);
                        itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = false;
                    } else {
                        itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = true;
                        itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                                                                                            1, BoModeVisualBehavior.mvb_True);
                    }

                } finally {
                    itemEvent.CurrentForm.Freeze(false);
                    Tools.Memory.ReleaseComObject(dbsrc);
                    Tools.Memory.ReleaseComObject(ds);
                }
            } else if (itemEvent.ItemUID == "DCDTypeCmb") {
                var form = itemEvent.CurrentForm;
                var ds = form.DataSources;
                var dbsources = ds.DBDataSources;
                var dbs = dbsources.Item("OITB");
                var items = form.Items;
                var ipl = items.Item("DCDPLIdCmb");
                var cmdPL = (ipl.Specific as ComboBox);
                try {
                    form.Freeze(true);
                    var value = dbs.GetValue("U_DfltCostType", 0).ToString();
                    if (value == "PL" || value == "PN") {

                        ipl.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        return;
                    }
                    // Selecting "" by value relies on the entry with value "" that
                    // SetCostingControls adds with the translated not-selected text.
                    cmdPL.Select("", BoSearchKey.psk_ByValue);
                    ipl.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                } finally {
                    form.Freeze(false);
                    Tools.Memory.ReleaseComObject(cmdPL);
                    Tools.Memory.ReleaseComObject(ipl);
                    Tools.Memory.ReleaseComObject(items);
                    Tools.Memory.ReleaseComObject(dbs);
                    Tools.Memory.ReleaseComObject(dbsources);
                    Tools.Memory.ReleaseComObject(ds);
                    Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

        /// <summary>
        /// Every load of a type-63 form ends with SetControls and SetCostingControls; the updater
        /// and binding calls run only when the form lacks U_InspDays. Any exception goes to
        /// ExceptionHandler for display, and the finally unfreezes the form whether or not setup
        /// succeeded.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
            Form frm = itemEvent.CurrentForm;

            // The freeze covers setup and layout alike, and the outer finally lifts it even after
            // an error.
            try {
                frm.Freeze(true);
                try {
                    // UserDataSources.Item throws when the id is unknown. A missing U_InspDays
                    // therefore sends control into the catch, which is the setup path.
                    var test = frm.DataSources.UserDataSources.Item("U_InspDays");
                } catch {
                    ItemGroupFormUpdater itmGrpFrmUpdater=new ItemGroupFormUpdater();
                    itmGrpFrmUpdater.UpdateForm(frm, "63");

                    // Pane 1 is set before binding so the added controls start on the default
                    // pane; pressing DORBEFEN_Tab later switches to pane 3.
                    itemEvent.CurrentForm.PaneLevel = 1;
                    // Each helper's InitUDS precedes its bind calls: H.InitUDS comes before the
                    // five H bindings, and ItemGroupTools.InitUDS before BindUDS. All five H
                    // bindings start in the Bind state against OITB.
                    H.InitUDS(frm);
                    H.Bind(H.BindingType.Bind, "OITB", frm);
                    H.BindSerial(H.BindingType.Bind, "OITB", frm);
                    H.BindBatch(H.BindingType.Bind, "OITB", frm);
                    H.BindBatchQueue(H.BindingType.Bind, "OITB", frm);
                    H.BindBatchStatus(H.BindingType.Bind, "OITB", frm);
                    ItemGroupTools.InitUDS(frm);
                    ItemGroupTools.BindUDS("", frm);
                }
                // Runs on every load, including when setup was skipped because U_InspDays already
                // existed.
                SetControls(frm);
                SetCostingControls(frm);
            } catch (Exception ex) {
                // The error is registered and displayed rather than rethrown, so a failed setup or
                // layout leaves the form open in whatever state it had reached.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            } finally {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Switches both cost combos to show descriptions only and rebuilds the price-list values
        /// from scratch. Example: with price lists 1 and 2 the values become "", "1", "2", "PP",
        /// "EP". Index 0 is then the "" not-selected entry, which the InhDCDType branch selects by
        /// index and the DCDTypeCmb branch selects by value.
        /// </summary>
        private void SetCostingControls(Form frm) {
            var items = frm.Items;
            var iDCDType = items.Item("DCDTypeCmb");
            var cmbDCDType = (iDCDType.Specific as ComboBox);
            var iPriceList = items.Item("DCDPLIdCmb");
            var cmbPriceList = (iPriceList.Specific as ComboBox);

            // The ValidValues collection is fetched once and used for both clearing and adding; it
            // is released in the finally with the other references.
            var validValues = cmbPriceList.ValidValues;

            try {
                cmbDCDType.ExpandType = BoExpandType.et_DescriptionOnly;
                cmbPriceList.ExpandType = BoExpandType.et_DescriptionOnly;

                // Removing index 0 until Count reaches zero empties the list, so a repeated load
                // does not add the entries twice.
                while (validValues.Count != 0) {
                    validValues.Remove(0, BoSearchKey.psk_Index);
                }

                var pricelist = ItemCostingTools.GetPriceList();

                validValues.Add("", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_PriceListNotSelected"));

                // Each price list adds its Id, turned to text, as the value and its Name as the
                // description. With et_DescriptionOnly the user sees only the names, in the order
                // GetPriceList returns them.
                foreach (PriceList item in pricelist) {
                    validValues.Add(item.Id.ToString(), item.Name);
                }

                // The two fixed entries PP and EP always come last, after every price list.
                validValues.Add("PP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastPurchasePrice"));
                validValues.Add("EP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastEvaluatedPrice"));
            } finally {
                Tools.Memory.ReleaseComObject(validValues);
                Tools.Memory.ReleaseComObject(cmbPriceList);
                Tools.Memory.ReleaseComObject(iPriceList);
                Tools.Memory.ReleaseComObject(cmbDCDType);
                Tools.Memory.ReleaseComObject(iDCDType);
                Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Stacks the extra controls in rows of equal height below tab item "9". Row height comes
        /// from item "125", the first row sits 5 below the tab's top, and each later row is one row
        /// height plus one unit lower. A null form returns unchanged, and failures are rethrown
        /// wrapped with the same message.
        /// </summary>
        private void SetControls(Form form) {
            if (form == null) {
                return;
            }
            var items = form.Items;
            var tabItem = items.Item("9");
            items.Item("3");
            int height = items.Item("125").Height;

            //Kontrolki
            int itop = tabItem.Top + 5;
            // Example: a tab Top of 100 and a height of 14 give rows at 105, 120 and 135, and row
            // 31 at 105 + 30 × 15 = 555.
            int itop2 = itop + height + 1;
            int itop3 = itop2 + height + 1;
            int itop4 = itop3 + height + 1;
            int itop5 = itop4 + height + 1;
            int itop6 = itop5 + height + 1;
            int itop7 = itop6 + height + 1;
            int itop8 = itop7 + height + 1;
            int itop9 = itop8 + height + 1;
            int itop10 = itop9 + height + 1;
            int itop11 = itop10 + height + 1;
            int itop12 = itop11 + height + 1;
            int itop13 = itop12 + height + 1;
            int itop14 = itop13 + height + 1;
            int itop15 = itop14 + height + 1;
            int itop16 = itop15 + height + 1;
            int itop17 = itop16 + height + 1;
            int itop18 = itop17 + height + 1;
            int itop19 = itop18 + height + 1;
            int itop20 = itop19 + height + 1;
            int itop21 = itop20 + height + 1;
            int itop22 = itop21 + height + 1;
            int itop23 = itop22 + height + 1;
            int itop24 = itop23 + height + 1;
            int itop25 = itop24 + height + 1;
            int itop26 = itop25 + height + 1;
            int itop27 = itop26 + height + 1;
            int itop28 = itop27 + height + 1;
            int itop29 = itop28 + height + 1;
            int itop30 = itop29 + height + 1;
            int itop31 = itop30 + height + 1;

            // Rows 32 to 34 restart at the first row's top, so inhFrmCbx, btchCrCbx and BCrtecom
            // sit level with rows 1 to 3. OnFormResizeAfter moves them to Left 400.
            int itop32 = tabItem.Top + 5;
            int itop33 = itop32 + height + 1;
            int itop34 = itop33 + height + 1;

            //Kontrolki
            var hb = new List<string>(new string[] { "HBatCbx" });
            // Each list is one row: every id in a list gets the same Top and the shared height, so
            // a label and its field line up. Rows follow the order of the loops below, from
            // HBatCbx on row 1 to FScYdEdt on row 31.
            var hbs = new List<string>(new string[] { "btmTmpSt", "btmTmpLb", "btmTmpEt" });
            var hs = new List<string>(new string[] { "HSerCbx" });
            var hss = new List<string>(new string[] { "serTmpSt", "serTmpLb", "serTmpEt" });

            var hi = new List<string>(new string[] { "HierCbx" });
            var hid = new List<string>(new string[] { "ExpDateCbx", "wpexLbl", "ExETnk", "wpexEdt" });
            var hicd = new List<string>(new string[] { "ConDateCbx", "wpcoLbl", "wpcoEdt" });
            var hibtsg = new List<string>(new string[] { "ShelfLbl", "ShelfEdt" });
            var hiss = new List<string>(new string[] { "InsLbl", "InsEdt" });

            var hee = new List<string>(new string[] { "ExEvalLbl", "ExpEval" });
            var heet = new List<string>(new string[] { "ExETLbl", "ExpETmp" });
            var hef = new List<string>(new string[] { "FInsLbl", "FInsEdt" });
            var hevf = new List<string>(new string[] { "VInsLbl", "VInsEdt" });

            var pr = new List<string>(new string[] { "1000001", "1000002" });
            var hevpf = new List<string>(new string[] { "VpInsLbl", "VpInsEdt" });

            var hq = new List<string>(new string[] { "HierQCbx" });
            var hqs = new List<string>(new string[] { "btmquSt", "btchQu" });

            var th = new List<string>(new string[] { "HierSCbx" });
            var thb = new List<string>(new string[] { "GRBSLBl", "GRBSCbx" });
            var thq = new List<string>(new string[] { "GRQALBl", "GRQACbx" });
            var tsb = new List<string>(new string[] { "PFBSLBl", "PFBSCbx" });
            var tsq = new List<string>(new string[] { "PFQALBl", "PFQACbx" });

            var hf = new List<string>(new string[] { "HFormCbx" });
            var hfit = new List<string>(new string[] { "FItemsLbl", "FItemsEdt" });
            var hfcp = new List<string>(new string[] { "FCoProdLbl", "FCoProdEdt" });
            var hfsc = new List<string>(new string[] { "FScrapLbl", "FScrapEdt" });
            var hfph = new List<string>(new string[] { "FPhanLbl", "FPhanEdt" });

            var hfy = new List<string>(new string[] { "FYdLbl", "FYdEdt" });
            var hfcpy = new List<string>(new string[] { "FCoPrYdLbl", "FCoPrYdEdt" });
            var hfbpy = new List<string>(new string[] { "FByPrYdLbl", "FByPrYdEdt" });
            var hfscy = new List<string>(new string[] { "FScYdLbl", "FScYdEdt" });

            var hif = new List<string>(new string[] { "inhFrmCbx" });
            var hic = new List<string>(new string[] { "btchCrCbx" });
            var hig = new List<string>(new string[] { "BCrtecom" });
            try {
                //OBATCH
                foreach (var element in hb) {
                    // Items.Item throws for an unknown id. Any id missing from the form therefore
                    // stops the layout at that point and reaches the wrapping catch, and rows
                    // already placed keep their new positions.
                    items.Item(element).Top = itop;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hbs) {
                    items.Item(element).Top = itop2;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }

                //OSERIAL
                foreach (var element in hs) {
                    items.Item(element).Top = itop3;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hss) {
                    items.Item(element).Top = itop4;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }

                //DATE
                foreach (var element in hi) {
                    items.Item(element).Top = itop5;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hid) {
                    items.Item(element).Top = itop6;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hicd) {
                    items.Item(element).Top = itop7;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hibtsg) {
                    items.Item(element).Top = itop8;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hiss) {
                    items.Item(element).Top = itop9;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }

                foreach (var element in hee) {
                    items.Item(element).Top = itop10;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in heet) {
                    items.Item(element).Top = itop11;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hef) {
                    items.Item(element).Top = itop12;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hevf) {
                    items.Item(element).Top = itop13;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }

                foreach (var element in pr) {
                    items.Item(element).Top = itop14;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hevpf) {
                    items.Item(element).Top = itop15;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }

                //QUEUE
                foreach (var element in hq) {
                    items.Item(element).Top = itop16;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hqs) {
                    items.Item(element).Top = itop17;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }

                //STATUS
                foreach (var element in th) {
                    items.Item(element).Top = itop18;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in thb) {
                    items.Item(element).Top = itop19;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in thq) {
                    items.Item(element).Top = itop20;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in tsb) {
                    items.Item(element).Top = itop21;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in tsq) {
                    items.Item(element).Top = itop22;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }

                //FORMULAS
                foreach (var element in hf) {
                    items.Item(element).Top = itop23;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hfit) {
                    items.Item(element).Top = itop24;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hfcp) {
                    items.Item(element).Top = itop25;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hfsc) {
                    items.Item(element).Top = itop26;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hfph) {
                    items.Item(element).Top = itop27;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hfy) {
                    items.Item(element).Top = itop28;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hfcpy) {
                    items.Item(element).Top = itop29;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hfbpy) {
                    items.Item(element).Top = itop30;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var element in hfscy) {
                    items.Item(element).Top = itop31;
                    items.Item(element).Height = height;
                    if (element.EndsWith("Lnk")) {
                        items.Item(element).Top -= 1;
                    }
                }
                foreach (var hitm in hif) {
                    items.Item(hitm).Top = itop32;
                    items.Item(hitm).Height = height;
                    if (hitm.EndsWith("Lnk")) {
                        items.Item(hitm).Top -= 1;
                    }
                }
                foreach (var hitm in hic) {
                    items.Item(hitm).Top = itop33;
                    items.Item(hitm).Height = height;
                    if (hitm.EndsWith("Lnk")) {
                        items.Item(hitm).Top -= 1;
                    }
                }
                foreach (var hitm in hig) {
                    items.Item(hitm).Top = itop34;
                    items.Item(hitm).Height = height;
                    if (hitm.EndsWith("Lnk")) {
                        items.Item(hitm).Top -= 1;
                    }
                }

                // A form narrower than 700 is widened to 700; a wider one keeps its width.
                if (form.Width < 700) {
                    form.Width = 700;
                }
            } catch (Exception e) {
                // The new exception keeps the original as its inner exception, so the stack of the
                // failing Item call is preserved.
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Sets all eight formula edit fields to the form width minus 290, with no lower limit,
        /// unlike the Form overload further down. Example: a width of 700 gives 410.
        /// </summary>
        private void SetFormulasEditTextsWidth(Items items, int formWidth) {
            items.Item("FItemsEdt").Width = formWidth - 290;
            items.Item("FCoProdEdt").Width = formWidth - 290;
            items.Item("FScrapEdt").Width = formWidth - 290;
            items.Item("FPhanEdt").Width = formWidth - 290;

            items.Item("FYdEdt").Width = formWidth - 290;
            items.Item("FCoPrYdEdt").Width = formWidth - 290;
            items.Item("FByPrYdEdt").Width = formWidth - 290;
            items.Item("FScYdEdt").Width = formWidth - 290;
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent) { }

        /// <summary>
        /// On every resize, widens the formula fields from the new form width and returns a fixed
        /// set of controls to fixed Left positions. The date checkboxes go to 15, their labels to
        /// 245, and the date fields, inhFrmCbx, btchCrCbx, BCrtecom and InhDCDType to 400. The cost
        /// labels go to 405 and the cost combos to 510. Exceptions are swallowed, so a missing item
        /// silently skips the remaining positions, and the finally still unfreezes.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            Form form = itemEvent.CurrentForm;
            try {
                form.Freeze(true);
                SetFormulasEditTextsWidth(itemEvent.CurrentForm.Items, itemEvent.CurrentForm.Width);

                itemEvent.CurrentForm.Items.Item("ExpDateCbx").Left = 15;
                itemEvent.CurrentForm.Items.Item("ConDateCbx").Left = 15;
                itemEvent.CurrentForm.Items.Item("wpexLbl").Left = 245;
                itemEvent.CurrentForm.Items.Item("wpcoLbl").Left = 245;
                itemEvent.CurrentForm.Items.Item("wpcoLbl").Left = 245;
                itemEvent.CurrentForm.Items.Item("wpexEdt").Left = 400;
                itemEvent.CurrentForm.Items.Item("wpcoEdt").Left = 400;
                itemEvent.CurrentForm.Items.Item("inhFrmCbx").Left = 400;
                itemEvent.CurrentForm.Items.Item("btchCrCbx").Left = 400;
                itemEvent.CurrentForm.Items.Item("BCrtecom").Left = 400;
                itemEvent.CurrentForm.Items.Item("InhDCDType").Left = 400;
                itemEvent.CurrentForm.Items.Item("DCDTypeLbl").Left = 405;
                itemEvent.CurrentForm.Items.Item("DCDPLIdLbl").Left = 405;
                itemEvent.CurrentForm.Items.Item("DCDTypeCmb").Left = 510;
                itemEvent.CurrentForm.Items.Item("DCDPLIdCmb").Left = 510;

            } catch (Exception) {
            } finally {
                form.Freeze(false);
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent) { }

        /// <summary>
        /// Writes the Code of the first selected row into the edit field tied to the list: CFL_BTM
        /// to btmTmpEt, CFL_STM to serTmpEt and CFL_EvalTemplate to ExpETmp. A null SelectedObjects
        /// returns at once, and other list ids do nothing.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
            var eventInfo = itemEvent.CFL_Event;
            if (eventInfo.SelectedObjects == null)
                return;

            var cflId = eventInfo.ChooseFromListUID;
            switch (cflId) {
                case "CFL_BTM": {
                    var frm = itemEvent.CurrentForm;
                    // GetValue("Code", 0) reads column Code of row 0 only; when several rows are
                    // selected, the rest are ignored.
                    var id = eventInfo.SelectedObjects.GetValue("Code", 0);
                    var edTmpl = (EditText) frm.Items.Item("btmTmpEt").Specific;
                    try {
                        // A failing assignment is ignored and leaves the field as it was.
                        edTmpl.Value = id;
                    } catch {
                    }
                }

                    break;
                case "CFL_STM": {
                    var frm = itemEvent.CurrentForm;
                    var id = eventInfo.SelectedObjects.GetValue("Code", 0);
                    var edTmpl = (EditText) frm.Items.Item("serTmpEt").Specific;
                    try {
                        edTmpl.Value = id;
                    } catch {
                    }
                }

                    break;
                case "CFL_EvalTemplate": {
                    var frm = itemEvent.CurrentForm;
                    var id = eventInfo.SelectedObjects.GetValue("Code", 0);
                    var edTmpl = (EditText) frm.Items.Item("ExpETmp").Specific;
                    try {
                        edTmpl.Value = id;
                    } catch {
                    }
                }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only DORBEFEN_Tab changes the pane. An exception is shown on the status bar and not
        /// rethrown, so OnItemPressedAfter goes on with its other checks.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent) {
            try {
                if (itemEvent.ItemUID == "DORBEFEN_Tab") {
                    itemEvent.CurrentForm.PaneLevel = 3;
                }
            } catch (Exception ex) {
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent) { }

        /// <summary>
        /// Returns true only for FormTypeEx "63"; any other type, null included, gives false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) {
            return itemEvent.FormTypeEx == "63";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent) {
        }

        /// <summary>
        /// Ids of the eight formula edit fields, the same ones SetFormulasEditTextsWidth(Items,
        /// int) sets by name; this list is read by the Form overload below.
        /// </summary>
        private static List<string> formulaControls = new List<string>()
        {
           "FItemsEdt", "FCoProdEdt", "FScrapEdt", "FPhanEdt",
           "FYdEdt", "FCoPrYdEdt", "FByPrYdEdt", "FScYdEdt"
        };

        /// <summary>
        /// Sets each formula field to the form width minus 350, never below 100. Example: a width
        /// of 700 gives 350, and 400 gives 50, raised to 100. Each item reference is released right
        /// after use and the collection in the finally. Exceptions are swallowed, so a missing id
        /// leaves the later fields unchanged.
        /// </summary>
        private void SetFormulasEditTextsWidth(SAPbouiCOM.Form form)
        {
           int width = form.Width - 350;
           if (width < 100) width = 100;
           SAPbouiCOM.Items items = form.Items;
           try
           {
              foreach (string itemID in formulaControls)
              {
                 SAPbouiCOM.Item sapItem = items.Item(itemID);
                 try { sapItem.Width = width; }
                 finally { Memory.ReleaseComObject(sapItem); }
              }
           }
           catch (Exception) { }
           finally
           {
              Memory.ReleaseComObject(items);
           }
        }
    }
}
