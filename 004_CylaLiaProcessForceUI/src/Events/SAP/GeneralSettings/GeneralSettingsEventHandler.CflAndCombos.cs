/*
 * Reacts to item events on the form whose type is "138". After a choose-from-list pick, it copies
 * the chosen row's key into the matching user data source and marks the form as changed. Two
 * private helpers work on the form's combo boxes: one fills the costing-type combo with translated
 * entries, and the other makes a fixed set of combos show descriptions only. COM objects are
 * released when their use ends, through using scopes or finally blocks, in reverse order of
 * acquisition.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    internal partial class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            ChooseFromListEvent CFLEvent = itemEvent.CFL_Event;
            DataTable dataTable = CFLEvent.SelectedObjects;
            // The nested using blocks dispose in reverse order (form, then the event, then the
            // data table), and they also run on the early return below.
            using (new CylaLia.Core.DI.Tools.Memory.ReleaseAtEndComObject(dataTable))
            using (new CylaLia.Core.DI.Tools.Memory.ReleaseAtEndComObject(CFLEvent))
            using (new CylaLia.Core.DI.Tools.Memory.ReleaseAtEndComObject(form))
            {
                // If no objects were selected, the method leaves the form untouched.
                if (CFLEvent.SelectedObjects == null)
                    return;

                var uid = CFLEvent.ChooseFromListUID;

                // Every case reads only row 0, so with several selected rows only the first is
                // applied. TrimEnd drops trailing spaces, so "A01   " is stored as "A01". A UID
                // not listed here matches no case and changes nothing.
                switch (uid)
                {
                    case "CFL_EvalTemplate":
                        var evalTemplateDataSource = form.DataSources.UserDataSources.Item("U_ExpTmpl");
                        evalTemplateDataSource.ValueEx = ((string)dataTable.GetValue("Code", 0)).TrimEnd();
                        // Only OK mode is switched to update mode, so the form shows unsaved
                        // changes. Add or find mode is left as it is.
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        break;

                    case "CFL_BatchTemplate":
                        var batchTemplateDataSoruce = form.DataSources.UserDataSources.Item("DflBTmUds");
                        batchTemplateDataSoruce.ValueEx = ((string)dataTable.GetValue("Code", 0)).TrimEnd();
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        break;

                    case "CFL_SerialNoTemplate":
                        var serialTemplateDataSource = form.DataSources.UserDataSources.Item("DflSTmUds");
                        serialTemplateDataSource.ValueEx = ((string)dataTable.GetValue("Code", 0)).TrimEnd();
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        break;

                    // The item pickers read the "ItemCode" column instead of "Code", and the
                    // warehouse picker further down reads "WhsCode".
                    case "CFL_MrpDumbItemCode":
                        var mrpItemCodeDataSource = form.DataSources.UserDataSources.Item("MrpDImUds");
                        mrpItemCodeDataSource.ValueEx = ((string)dataTable.GetValue("ItemCode", 0)).TrimEnd();
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        break;

                    case "CFL_MrpDumbHItemCode":
                        var mrpRItemCodeDataSource = form.DataSources.UserDataSources.Item("MrpHImUds");
                        mrpRItemCodeDataSource.ValueEx = ((string)dataTable.GetValue("ItemCode", 0)).TrimEnd();
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        break;

                    case "CFL_DropShipWhs":
                        var mrpDropShipWhsCodeDataSource = form.DataSources.UserDataSources.Item("DflDSp");
                        mrpDropShipWhsCodeDataSource.ValueEx = ((string)dataTable.GetValue("WhsCode", 0)).TrimEnd();
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        break;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This is an exact string comparison, so only events whose form type is "138" are
            // accepted.
            return itemEvent.FormTypeEx == "138";
        }

        private void SetCostingTypeComboBox(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var itemCostType = items.Item("DCDTypeCmb");
            var itemCostTypeComboBox = itemCostType.Specific as SAPbouiCOM.ComboBox;
            var itemCostTypeValidValues = itemCostTypeComboBox.ValidValues;
            try
            {
                // The six codes are added in this fixed order. Each one's description comes from a
                // translation key built from the code, for example "AN" gives
                // "DORBEFEN_GeneralSettings_CostType_AN".
                new List<string>() { "AC", "AN", "PL", "PN", "ML", "MN" }
                .ForEach(i => itemCostTypeValidValues.Add(i, Core.Translations.Translation.GetTranslatedMessage($"DORBEFEN_GeneralSettings_CostType_{i}")));
            }
            finally
            {
                // Released in the reverse order of acquisition, even if adding a value failed.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemCostTypeValidValues);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemCostTypeComboBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemCostType);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        private void SetExpandTypes(SAPbouiCOM.Form form)
        {
            // Each name must match an item on the form whose Specific is a combo box. The as cast
            // gives null for any other item, and setting ExpandType on null would throw.
            var comboBoxes = new string[]
            {
                "bacIsCbx", "bacisVi", "manIsCbx",
                "manisVi", "GRBSCbx", "PFBSCbx",
                "GRQACbx", "PFQACbx", "gntresedx",
                "gntdflprd", "QcRGrCmb", "QcIGrCmb",
                "EvalTC", "CPElTC", "SCElTC",
                "SGRPoCmb", "SynchDDC", "DfltPrtyC",
                "PDCac", "PDCacT", "PdcQyu",
                "Pdcclta", "Pdcrd", "PDPaAfD",
                "PDWySetE", "dfSchMCbx", "MORStatCmb",
                "MOROpStCmb", "DefStPrCmb", "PDCBT","PDCadtD",
                "DCDTypeCmb", "DCDPLCmb","AEOPMdx","rcpMode",
                "issMode", "PDCWRM", "MRPMtdCbx",
                "EMoDlDtCmb"
            };

            var itemContainer = form.Items;
            try
            {
                foreach (var item in comboBoxes)
                {
                    // The inner try releases each combo and its item on every pass, even if
                    // setting the property fails. The shared item collection is released only
                    // once, in the outer finally.
                    var oItem = itemContainer.Item(item);
                    var oCombo = oItem.Specific as SAPbouiCOM.ComboBox;
                    try
                    {
                        // Description-only display makes these combos show text such as the
                        // translated cost-type descriptions instead of the stored codes.
                        oCombo.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oCombo);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oItem);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemContainer);
            }
        }
    }
}
