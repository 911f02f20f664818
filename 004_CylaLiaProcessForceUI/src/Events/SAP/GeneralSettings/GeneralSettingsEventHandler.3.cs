/*
 * Fills, positions and locks or unlocks controls on a settings form in the SAP Business One
 * client. Private helpers load combo boxes from the OPLN and OCLT tables through QueryManager,
 * place the cost-accounting dimension controls relative to an existing label, and make items
 * editable or read-only based on a settings dictionary or user data source values. The
 * combo-select override applies the expiry-template rule when "ExpEval" changes and locks or
 * unlocks the price-list controls when "DCDTypeCmb" is selected. Several methods release the COM
 * wrappers they obtain through Memory.ReleaseComObject in finally blocks, and the event branches
 * wrap their UI changes in Freeze(true)/Freeze(false).
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.BusinessLogic.DAO.SAP;
using CylaLia.ProcessForce.ProductionOrders.Materials;
using CylaLia.ProcessForce.UI.Events.SAP.MachineCalendar;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings.CapacityCalendar;
using PostSharp.Aspects.Serialization;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    using Core.UI.Attributes;
    using Serializers;
    using Settings = CylaLia.ProcessForce.API.GeneralSettings.Settings;
    using SettingsOptions = CylaLia.ProcessForce.API.GeneralSettings.SettingsOptions;

    /// <summary>
    /// Marked with EnableEvent("138"); the only event callback overridden in this class is the
    /// combo-select-after one.
    /// </summary>
    [EnableEvent("138")]
    class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills the "IPRcC" combo with one entry per OPLN row, using ListNum as the value and
        /// ListName as the description, preceded by an entry with value "0" and an empty
        /// description. Existing valid values are not cleared, so a second call on the same form
        /// adds every entry again.
        /// </summary>
        private void FillPriceLists(Form form)
        {
            var comboBox = (ComboBox)form.Items.Item("IPRcC").Specific;
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "OPLN";
            queryManager.SetSimpleResultFields(new[] { "ListNum", "ListName" });
            // The "0" entry is added before the query runs, so the blank choice always comes
            // first.
            comboBox.ValidValues.Add("0", "");
            using (var recordSet = queryManager.ExecuteSimpleParameters(""))
            {
                // RecordCount bounds the loop and MoveNext advances the cursor after each read.
                // Fields are read by position, so indexes 0 and 1 follow the order passed to
                // SetSimpleResultFields.
                for (int i = 0; i < recordSet.RecordCount; i++)
                {
                    comboBox.ValidValues.Add(recordSet.Fields.Item(0).Value.ToString(), recordSet.Fields.Item(1).Value);
                    recordSet.MoveNext();
                }
            }
        }
        /// <summary>
        /// Follows the same pattern for the "PDCacT" combo from OCLT, reading fields by name (Code
        /// as value, Name as description) and adding no blank entry. The combo, its item and the
        /// item collection are released after the loop.
        /// </summary>
        private void SetActivityTypes(Form form)
        {
            var formItems = form.Items;

            var prCActivityItem = formItems.Item("PDCacT");
            var prCActivityCombobox = (ComboBox)prCActivityItem.Specific;
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "OCLT";
            queryManager.SetSimpleResultFields(new[] { "Code", "Name" });
            using (var recordSet = queryManager.ExecuteSimpleParameters(String.Empty))
            {
                for (int i = 0; i < recordSet.RecordCount; i++)
                {
                    prCActivityCombobox.ValidValues.Add(recordSet.Fields.Item("Code").Value.ToString(),
                                                       recordSet.Fields.Item("Name").Value);
                    recordSet.MoveNext();
                }
            }
            Memory.ReleaseComObject(prCActivityCombobox, prCActivityItem, formItems);


        }

        /// <summary>
        /// Moves the dimension label and combo four label heights below the "540002047" label and
        /// aligns them to its left edge. For example, with that label at Top 100, Height 15 and
        /// Left 10, and a dimension label Width of 80, both controls get Top 160. The label gets
        /// Left 10 and the combo gets Left 10 + 80 + 100 = 190.
        /// </summary>
        private void SetCostAccountingControls(Form form)
        {
            var formItems = form.Items;

            var dimensionLabel = formItems.Item("CADimIdLbl");
            var dimensionCombobox = formItems.Item("CADimIdCmb");
            var specificDimension = (ComboBox)dimensionCombobox.Specific;
            var financePeriodLabel = formItems.Item("540002047");
            var disabledActivityItemTypesMultiselect = formItems.Item("540002049");

            try
            {
                var defaultHeight = financePeriodLabel.Height;
                var top = financePeriodLabel.Top + defaultHeight * 4;// 4 -> 3 rzedy wordt space finance period + 1 row
                var left = financePeriodLabel.Left;

                dimensionLabel.Top = top;
                dimensionLabel.Height = defaultHeight;
                dimensionLabel.Left = left;

                dimensionCombobox.Top = top;
                // The combo takes its height from the "540002049" item, not from the label height.
                dimensionCombobox.Height = disabledActivityItemTypesMultiselect.Height;
                // The label's Left is already set at this point, so the 100-unit gap is measured
                // from the label's new right edge.
                dimensionCombobox.Left = dimensionLabel.Left + dimensionLabel.Width + 100;

                // Description-only display shows the dimension name instead of its value.
                specificDimension.ExpandType = BoExpandType.et_DescriptionOnly;

            }
            finally
            {
                // This runs in finally, so the wrappers are released even if setting a position
                // throws.
                Memory.ReleaseComObject(
                    disabledActivityItemTypesMultiselect,
                    financePeriodLabel,
                    specificDimension,
                    dimensionCombobox,
                    dimensionLabel,
                    formItems
               );
            }
        }

        /// <summary>
        /// Makes "BCrtecom" editable under mode mask -1 only when settings["BCStat"] equals "Y".
        /// Any other value, including "N" or an empty string, makes it read-only. A missing
        /// "BCStat" key makes the lookup throw KeyNotFoundException. If the item is not a ComboBox,
        /// the as-cast yields null and the last line throws.
        /// </summary>
        private void CreateBatchOnMorCloseVisibility(Form form, Dictionary<string, dynamic> settings)
        {
            var checkbox = form.Items.Item("BCrtecom");
            checkbox.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                settings["BCStat"] == "Y" ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);

            (checkbox.Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// Reads U_ExpTyp, trims it and compares it to "Q" ignoring case. Only that value (for
        /// example "q " before trimming) leaves "ExpETmp" editable; every other value, empty
        /// included, makes it read-only. The method also switches the "ExpEval" combo to
        /// description-only.
        /// </summary>
        private void ExpiryTemplateTextVisibility(Form form)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var expTemlateType = userDataSources.Item("U_ExpTyp").Value.Trim();

            try
            {
                ((ComboBox)form.Items.Item("ExpEval").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                if (!expTemlateType.Equals("Q",
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    form.Items.Item("ExpETmp").SetAutoManagedAttribute(
                        BoAutoManagedAttr.ama_Editable,
                        -1,
                        BoModeVisualBehavior.mvb_False);
                    // The early return still runs the finally block, so both data source wrappers
                    // are released on either path.
                    return;
                }

                form.Items.Item("ExpETmp").SetAutoManagedAttribute(
                    BoAutoManagedAttr.ama_Editable,
                    -1,
                    BoModeVisualBehavior.mvb_True);
            }
            finally
            {
                Memory.ReleaseComObject(
                    userDataSources,
                    dataSource);
            }
        }

        /// <summary>
        /// For "ExpEval", this acts only when ItemChanged is true and applies the same Q rule as
        /// ExpiryTemplateTextVisibility. For "DCDTypeCmb", it runs on every select-after event,
        /// whether or not the value changed. Other item IDs are ignored.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "ExpEval" && itemEvent.ItemChanged)
            {
                var dataSource = itemEvent.CurrentForm.DataSources;
                var userDataSources = dataSource.UserDataSources;
                var expTemlateType = userDataSources.Item("U_ExpTyp").Value.Trim();
                try
                {
                    // Freeze(true) sits inside try, so the Freeze(false) in finally runs even
                    // after the early return.
                    itemEvent.CurrentForm.Freeze(true);
                    // For any type other than "Q", U_ExpTmpl is emptied before "ExpETmp" is
                    // locked, so the form keeps no template value in a field the user can no
                    // longer edit.
                    if (!expTemlateType.Equals("Q",
                        StringComparison.InvariantCultureIgnoreCase))
                    {
                        //template
                        userDataSources.Item("U_ExpTmpl").Value = string.Empty;

                        itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(
                                    BoAutoManagedAttr.ama_Editable,
                                    -1,
                                    BoModeVisualBehavior.mvb_False);

                        return;
                    }

                    itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(
                                    BoAutoManagedAttr.ama_Editable,
                                    -1,
                                    BoModeVisualBehavior.mvb_True);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                    Memory.ReleaseComObject(
                        userDataSources,
                        dataSource);
                }
            }
            else if (itemEvent.ItemUID == "DCDTypeCmb")
            {
                // Locks or unlocks three items together, the "DCDPLCmb" price-list combo,
                // "PrLstCT" and "PrLstGL", based on the DCDType user data source read with
                // ValueEx.
                var form = itemEvent.CurrentForm;
                var dataSources = form.DataSources;
                var userDS = dataSources.UserDataSources;
                var statusTypeDS = userDS.Item("DCDType");

                var items = form.Items;
                var priceListItem = items.Item("DCDPLCmb");
                var priceListLabel = items.Item("PrLstCT");
                var cMultiselect = items.Item("PrLstGL");
                var priceList = (ComboBox)priceListItem.Specific;
                try
                {

                    form.Freeze(true);

                    var formValue = statusTypeDS.ValueEx;
                    switch (formValue)
                    {
                        // For "PL" and "PN" the label and the multiselect become editable again.
                        // The price list combo is made editable again as well.
                        case "PL":
                        // "PL" has no body of its own, so it shares the "PN" branch.
                        case "PN":
                            priceListItem.SetAutoManagedAttribute(
                            BoAutoManagedAttr.ama_Editable,
                            -1,
                            BoModeVisualBehavior.mvb_True);
                            priceListLabel.SetAutoManagedAttribute(
                            BoAutoManagedAttr.ama_Editable,
                            -1,
                            BoModeVisualBehavior.mvb_True);
                            cMultiselect.SetAutoManagedAttribute(
                            BoAutoManagedAttr.ama_Editable,
                            -1,
                            BoModeVisualBehavior.mvb_True);

                            break;

                        // Any other value, including an empty one, first selects "PP" by value in
                        // the price-list combo and then makes all three items read-only. This
                        // fixes the price list while the user cannot change it.
                        default:
                            {
                                priceList.Select("PP", BoSearchKey.psk_ByValue);

                                priceListItem.SetAutoManagedAttribute(
                                BoAutoManagedAttr.ama_Editable,
                                -1,
                                BoModeVisualBehavior.mvb_False);
                                priceListLabel.SetAutoManagedAttribute(
                                BoAutoManagedAttr.ama_Editable,
                                -1,
                                BoModeVisualBehavior.mvb_False);
                                cMultiselect.SetAutoManagedAttribute(
                                BoAutoManagedAttr.ama_Editable,
                                -1,
                                BoModeVisualBehavior.mvb_False);
                            }
                            break;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    // Released one by one in finally after the form is unfrozen.
                    Memory.ReleaseComObject(priceList);
                    Memory.ReleaseComObject(priceListItem);
                    Memory.ReleaseComObject(priceListLabel);
                    Memory.ReleaseComObject(cMultiselect);
                    Memory.ReleaseComObject(items);
                    // Child objects are released before the collections and the form they came
                    // from, and the form wrapper is released last.
                    Memory.ReleaseComObject(statusTypeDS);
                    Memory.ReleaseComObject(userDS);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
        }

    }
}
