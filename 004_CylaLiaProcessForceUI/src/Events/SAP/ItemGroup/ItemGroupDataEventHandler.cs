/*
 * Reacts to data events on SAP Business One forms of type "63" that are backed by the "OITB" DB
 * data source. After a load, it extends the form if needed and binds the traceability controls
 * according to the record's inherit flags. It then sets which costing and batch-creation controls
 * are editable. Before an add or update, it checks shelf time, templates and costing fields, and
 * rejects the action through SetBubbleEvent(false, message). An update is a two-step sequence:
 * OnFormDataUpdateBefore stores the group code in the static groupCode, and OnFormDataUpdateAfter
 * uses it for an optional costing synchronization, then resets it to -1.
 */
#pragma warning restore 1591


namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.EventHandlers;
    using CylaLia.Core.UI.Events.Generic;
    using CylaLia.ProcessForce.API.Documents.Costing.Synchronization;
    using CylaLia.ProcessForce.API.UI.BatchTreacebility;
    using CylaLia.ProcessForce.Queries.Queries;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Translations;
    using SAPbouiCOM;
    using System;
    using System.Text.RegularExpressions;
    using CylaLia.Core.UI.DataSources;

    /// <summary>
    /// Registers the handler for form type "63"; HandleEvent at the end of the class applies the
    /// same form-type check at run time.
    /// </summary>
    [EnableEvent("63")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Static, so one value is shared by every instance. -1 means no code is recorded.
        /// OnFormDataUpdateBefore overwrites it on each update, and OnFormDataUpdateAfter resets it
        /// in its finally block, so it only carries a value between those two events.
        /// </summary>
        private static int groupCode = -1;

        /// <summary>
        /// Configures the form after a record is loaded. Each inherit flag on the loaded OITB row
        /// selects a Create or Update binding, and the editable states are set only after all
        /// bindings are done.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                // Looking up the "U_InspDays" user data source acts as a probe: when Item throws,
                // the form is taken as not yet extended. The updater is then run for form type
                // "63" and the pane is reset to 1.
                try
                {
                    var i = form.DataSources.UserDataSources.Item("U_InspDays");
                }
                catch
                {
                    new CylaLia.ProcessForce.Tools.FormUpdater.ItemGroupFormUpdater().UpdateForm(form, "63");
                    form.PaneLevel = 1;
                }
                // Runs before every Bind call below, for each loaded record.
                CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.InitUDS(form);
                // Only the exact trimmed value "N" selects Create. Any other value, including "Y"
                // or an empty field, falls to Update. The serial, batch, queue and status blocks
                // below follow the same rule.
                if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_Inherit", 0).Trim() == "N")
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.Bind(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Create, "OITB", form);
                }
                else
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.Bind(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Update, "OITB", form);
                }
                if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritSerial", 0).Trim() == "N")
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindSerial(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Create, "OITB", form);
                }
                else
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindSerial(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Update, "OITB", form);
                }
                if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritBatch", 0).Trim() == "N")
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatch(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Create, "OITB", form);
                }
                else
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatch(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Update, "OITB", form);
                }
                if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritQueue", 0).Trim() == "N")
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchQueue(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Create, "OITB", form);
                }
                else
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchQueue(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Update, "OITB", form);
                }
                if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritStatus", 0).Trim() == "N")
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchStatus(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Create, "OITB", form);
                }
                else
                {
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchStatus(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Update, "OITB", form);
                }
                // For the formula flag, "N" binds to the "OITB" DB data source; any other value
                // goes through BindUDS with an empty name.
                if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritFmla", 0).Trim() == "N")
                {
                    CylaLia.ProcessForce.UI.Events.SAP.ItemGroup.ItemGroupTools.BindDataSource("OITB", form);
                }
                else
                {
                    CylaLia.ProcessForce.UI.Events.SAP.ItemGroup.ItemGroupTools.BindUDS("", form);
                }

                // Unlike the blocks above, this flag is compared with "Y", so only an exact "Y"
                // passes true and every other value, including empty, passes false.
                CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchCreationByMORStatus(form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritFromGenSet", 0).Trim() == "Y", "OITB", form);

                SetInheritGenerateBatchesEditable(form);
                SetCostingControls(form);
            }
            catch (Exception ex)
            {
                // Shows the message in the status bar, then rethrows so the caller still receives
                // the exception.
                StatusBarTools.DisplayErrorMessage(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Enables or disables the costing controls from three trimmed OITB values: the
        /// inherit-from-general-settings flag, the default cost type and the default price mode.
        /// All COM objects fetched here are released in the finally block.
        /// </summary>
        private void SetCostingControls(SAPbouiCOM.Form frm)
        {
            DataSource src = frm.DataSources;
            DBDataSources dBDataSources = src.DBDataSources;
            DBDataSource oitb_DataSource = dBDataSources.Item("OITB");
            SAPbouiCOM.Items items = frm.Items;
            SAPbouiCOM.Item dcType_ItemUI = items.Item("DCDTypeCmb");
            SAPbouiCOM.ComboBox dcType_ComboBox = dcType_ItemUI.Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.Item dcPrLstCmb_ItemUI = items.Item("DCDPLIdCmb");
            SAPbouiCOM.Item prGLLst_ItemUI = items.Item("PrLstGL");
            SAPbouiCOM.Item prCTLst_ItemUI = items.Item("PrLstCT");
            SAPbouiCOM.ComboBox dcPrLstCmb_ComboBox = dcPrLstCmb_ItemUI.Specific as SAPbouiCOM.ComboBox;

            try
            {
                // GetValue is trimmed here, as in the validators, so padded values still
                // equal "Y", "PL" or "GL".
                string inheritsValues = oitb_DataSource.GetValue("U_InhCstTpFromGenSet", 0).ToString().Trim();
                string dfltCostType = oitb_DataSource.GetValue("U_DfltCostType", 0).ToString().Trim();
                string DfltPrMod = oitb_DataSource.GetValue("U_DfltPrMod", 0).ToString().Trim();

                // With the flag not "Y", cost type "PL" and mode "GL", all four controls are
                // enabled. With mode "XX", only the price-list combo is disabled. With the flag
                // "Y", all four are disabled whatever the other values are.
                dcType_ItemUI.Enabled = inheritsValues != "Y";
                prGLLst_ItemUI.Enabled = (inheritsValues != "Y")
                    && (dfltCostType == "PL" || dfltCostType == "PN");
                prCTLst_ItemUI.Enabled = (inheritsValues != "Y")
                    && (dfltCostType == "PL" || dfltCostType == "PN");
                dcPrLstCmb_ItemUI.Enabled = (inheritsValues != "Y")
                    && (dfltCostType == "PL" || dfltCostType == "PN")
                    && (DfltPrMod == "GL");
            }
            finally
            {
                // Runs even if setting Enabled throws, so the COM references taken above are still
                // released.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dcPrLstCmb_ComboBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dcPrLstCmb_ItemUI);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(prGLLst_ItemUI);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(prCTLst_ItemUI);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dcType_ComboBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dcType_ItemUI);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oitb_DataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dBDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(src);
            }
        }

        /// <summary>
        /// Sets whether the create-batch checkbox and the batch source combo can be edited, based
        /// on the inherit checkbox. The form is frozen while the attributes change and unfrozen in
        /// the finally block.
        /// </summary>
        private void SetInheritGenerateBatchesEditable(SAPbouiCOM.Form form)
        {
            form.Freeze(true);
            var items = form.Items;

            var inhBatchCb_Item = items.Item("inhFrmCbx");
            var inhBatchCb = inhBatchCb_Item.Specific as SAPbouiCOM.CheckBox;

            var createBatchCb_Item = items.Item("btchCrCbx");
            var createBatchCb = createBatchCb_Item.Specific as SAPbouiCOM.CheckBox;

            var btchSrcCmB = items.Item("BCrtecom");

            try
            {
                // Inherit unchecked: the create-batch box is editable, and the combo is editable
                // only when create-batch is checked. Inherit checked: both are locked.
                if (!inhBatchCb.Checked)
                {
                    createBatchCb_Item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    btchSrcCmB.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, createBatchCb.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    createBatchCb_Item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    btchSrcCmB.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                form.Freeze(false);
                // Releases the checkboxes, their items, the combo item and the Items collection in
                // one call after the form is unfrozen.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(inhBatchCb, inhBatchCb_Item, btchSrcCmB, createBatchCb, createBatchCb_Item, items);
            }
        }

        /// <summary>
        /// Validates the OITB row before an add. Each failure passes false and a translated message
        /// to SetBubbleEvent. Only a shelf-time format failure and a missing cost type return at
        /// once; any other failure lets the later checks still run.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                DataSource src = form.DataSources;
                DBDataSources dBDataSources = src.DBDataSources;
                DBDataSource oitb_DataSource = dBDataSources.Item("OITB");
                try
                {
                    // The pattern comes from ShelfTimeEditTextValidator, and its named groups
                    // "Days" and "Hours" are read below.
                    var regex = new Regex(ShelfTimeEditTextValidator.Regex);
                    if (oitb_DataSource.GetValue("U_Inherit", 0).Trim() != "Y")
                    {
                        var shelfTimeString = oitb_DataSource.GetValue("U_ShelfTime", 0).Trim();
                        if (!regex.IsMatch(shelfTimeString))
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeValidation"));
                            return;
                        }
                        var hasExpiry = oitb_DataSource.GetValue("U_Expiry", 0).Trim();
                        var hasConsume = oitb_DataSource.GetValue("U_Consume", 0).Trim();
                        // When both expiry and consume are "Y", the consume warning overwrites the
                        // expiry one: ExpWarn 5 and ConsWarn 3 give warningLvl 3. Convert.ToInt32
                        // throws on non-numeric text, and the outer catch reports and rethrows
                        // that error.
                        int warningLvl = 0;
                        if (hasExpiry == "Y")
                            warningLvl = Convert.ToInt32(oitb_DataSource.GetValue("U_ExpWarn", 0));
                        if (hasConsume == "Y")
                            warningLvl = Convert.ToInt32(oitb_DataSource.GetValue("U_ConsWarn", 0));
                        var days = Convert.ToInt32(regex.Match(shelfTimeString).Groups["Days"].Value);


                        // On add, zero days with zero warning is rejected only when hours are also
                        // 0. Otherwise days below the warning level is rejected: days 2 with
                        // warning 5 fails, while days 5 with warning 5 passes.
                        if (days == 0 && warningLvl == 0)
                        {
                            if (Convert.ToInt32(regex.Match(shelfTimeString).Groups["Hours"].Value) == 0)
                            {
                                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeWarningValidation"));
                            }
                        }
                        else if (days < warningLvl)
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeWarningValidation"));
                        }
                    }

                    // A serial template is required unless the flag is exactly "Y", so an empty
                    // flag also requires one.
                    if (oitb_DataSource.GetValue("U_InheritSerial", 0).Trim() != "Y")
                    {
                        var templateValue = oitb_DataSource.GetValue("U_SrlTmpl", 0).Trim();
                        if (string.IsNullOrEmpty(templateValue))
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SerialTemplateMustBeFilled"));
                        }
                    }
                    if (oitb_DataSource.GetValue("U_InheritBatch", 0).Trim() != "Y")
                    {
                        var templateValue = oitb_DataSource.GetValue("U_BtchTmpl", 0).Trim();
                        if (string.IsNullOrEmpty(templateValue))
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateMustBeFilled"));
                        }
                    }
                    // A default cost type is required unless it is inherited. Types "PL" and "PN"
                    // also need a default cost price list.
                    if (oitb_DataSource.GetValue("U_InhCstTpFromGenSet", 0).Trim() != "Y")
                    {
                        var dcType = oitb_DataSource.GetValue("U_DfltCostType", 0).Trim();
                        if (string.IsNullOrEmpty(dcType))
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_DefaultCostTypeMustBeDefined"));
                            return;
                        }
                        var dcPl = oitb_DataSource.GetValue("U_DfltCostPriceList", 0).Trim();
                        if (dcType == "PL" || dcType == "PN")
                        {
                            if (string.IsNullOrEmpty(dcPl))
                            {
                                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_DefaultPriceListMustBeDefined"));
                            }
                        }
                    }
                }
                finally
                {
                    // Releases the data source chain and the form itself, whether validation
                    // passed or returned early.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oitb_DataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dBDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(src);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Validates the OITB row before an update, and first records the group code for
        /// OnFormDataUpdateAfter. Numbers are read with TryParse, so unreadable text counts as 0
        /// instead of throwing. Most failures return at once; the cost-type and price-list checks
        /// do not.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                DataSource src = form.DataSources;
                DBDataSources dBDataSources = src.DBDataSources;
                DBDataSource oitb_DataSource = dBDataSources.Item("OITB");
                try
                {
                    var regex = new Regex(ShelfTimeEditTextValidator.Regex);
                    // Stored before any validation runs. Convert.ToInt32 throws on an empty or
                    // non-numeric code, which the outer catch reports and rethrows.
                    groupCode = Convert.ToInt32(oitb_DataSource.GetValue("ItmsGrpCod", 0).Trim());
                    if (oitb_DataSource.GetValue("U_Inherit", 0).Trim() != "Y")
                    {
                        var shelfTimeString = oitb_DataSource.GetValue("U_ShelfTime", 0).Trim();
                        if (!regex.IsMatch(shelfTimeString))
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeValidation"));
                            return;
                        }
                        var hasExpiry = oitb_DataSource.GetValue("U_Expiry", 0).Trim();
                        var hasConsume = oitb_DataSource.GetValue("U_Consume", 0).Trim();
                        int warningLvl = 0;
                        if (hasExpiry == "Y")
                            Int32.TryParse(oitb_DataSource.GetValue("U_ExpWarn", 0), out warningLvl);
                        if (hasConsume == "Y")
                            Int32.TryParse(oitb_DataSource.GetValue("U_ConsWarn", 0), out warningLvl);
                        Int32.TryParse(regex.Match(shelfTimeString).Groups["Days"].Value, out var days);

                        // On update, days equal to or below the warning level are rejected, but
                        // zero days always passes: days 5 with warning 5 fails here, although the
                        // same values pass on add.
                        if (days <= warningLvl && days != 0)
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeWarningValidation"));
                            return;
                        }
                    }

                    if (oitb_DataSource.GetValue("U_InheritSerial", 0).Trim() != "Y")
                    {
                        var templateValue = oitb_DataSource.GetValue("U_SrlTmpl", 0).Trim();
                        if (string.IsNullOrEmpty(templateValue))
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SerialTemplateMustBeFilled"));
                            return;
                        }
                    }
                    if (oitb_DataSource.GetValue("U_InheritBatch", 0).Trim() != "Y")
                    {
                        var templateValue = oitb_DataSource.GetValue("U_BtchTmpl", 0).Trim();
                        if (string.IsNullOrEmpty(templateValue))
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateMustBeFilled"));
                            return;
                        }
                    }
                    if (oitb_DataSource.GetValue("U_InhCstTpFromGenSet", 0).Trim() != "Y")
                    {
                        var dcType = oitb_DataSource.GetValue("U_DfltCostType", 0).Trim();
                        if (string.IsNullOrEmpty(dcType))
                        {
                            // Without a return here, an empty cost type still goes on to the
                            // price-list check. That check cannot match, because "" is neither
                            // "PL" nor "PN".
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_DefaultCostTypeMustBeDefined"));
                        }
                        var dcPl = oitb_DataSource.GetValue("U_DfltCostPriceList", 0).Trim();
                        if (dcType == "PL" || dcType == "PN")
                        {
                            if (string.IsNullOrEmpty(dcPl))
                            {
                                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_DefaultPriceListMustBeDefined"));
                            }
                        }
                    }
                }
                finally
                {
                    // Releases the data source chain and the form, as on add.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oitb_DataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dBDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(src);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the costing query returns at least one row and that row's
        /// IsDifferent field is not 0. An empty result or 0 gives false. The record set is disposed
        /// by the using block.
        /// </summary>
        private bool DetectChangesOnCostingProperties(string GrpNum)
        {
            using (var rs = new CylaLia.ProcessForce.API.Queries.CostingQueries.CostingBaseQueries().DetectChangesOnCostingProperties("", Convert.ToInt32(GrpNum)))
            {
                if (rs.RecordCount == 0) return false;
                if (rs.Fields.Item("IsDifferent").Value == 0) return false;
                return true;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The object key is text such as Number>105</, and the named group captures its
                // digits, "105" here. With no match, GrpCode is empty, Convert.ToInt32 in the
                // helper throws, and the catch below handles it.
                string cUID = businessObjectInfo.ObjectKey;
                string GrpCode = new System.Text.RegularExpressions.Regex(@"Number>(?<numb>\d*)</").Match(cUID).Groups["numb"].Value;

                if (DetectChangesOnCostingProperties(GrpCode))
                {
                    // Button 2 ("No") is the default. A return value of 1 means the first button,
                    // "Yes", was chosen.
                    if (((IApplication)ConnectionHolder.Application).MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CostingDataOnItemGroupChanged"), 2, Translation.GetTranslatedMessage("Yes"),
                        Translation.GetTranslatedMessage("No"), "") == 1)
                    {
                        // Synchronizes with the code stored by OnFormDataUpdateBefore, not with
                        // GrpCode. It is skipped when no code was recorded and the value is still
                        // -1.
                        if (groupCode != -1)
                        {
                            bool status = new ItemGroupDataSynchronizer(string.Empty, groupCode).Synchronize();

                            if (!status)
                                StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateFailure"));
                            else
                                StatusBarTools.DisplayMessage(Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess"));

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are registered and displayed but not rethrown, unlike the before and load
                // handlers.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Resetting in finally clears the shared code after every outcome, so a later
                // update never reuses it.
                groupCode = -1;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx is "63".
            return businessObjectInfo.FormTypeEx == "63";
        }
    }
}
