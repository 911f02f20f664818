/*
 * Handles data events on the item group form, where it drives the traceability, costing and
 * batch-creation controls, checks the group's settings before they are saved, and offers to push
 * changed costing data on after an update. After a record loads, it extends the form if needed. It
 * then enables or disables bound controls from the group's inheritance flags. Before an add or
 * update, it checks shelf time, templates and costing defaults and refuses the event with a
 * translated message on the first failure. The static group code links the two update events: the
 * before-update handler stores it, and the after-update handler uses it once and resets it.
 */
using CylaLia.Core.UI.Events;
using MessageBox = System.Windows.Forms.MessageBox;
using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using System.Data;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Models;
using System.Text.RegularExpressions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.BatchTreacebility;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Collections.DBParams;
using CylaLia.Core.DI.Collections;
using CylaLia.ProcessForce.Common.Constants;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.Synchronization;
using CylaLia.ProcessForce.API.Queries.CostingQueries;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    /// <summary>
    /// Limits registration to the item groups form; HandleEvent below checks the same form type
    /// again for each event.
    /// </summary>
    [EnableEvent(SAPFormIDs.Item_Groups)]
    class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Group code captured in OnFormDataUpdateBefore for OnFormDataUpdateAfter, with -1 meaning
        /// none is pending. Being static, it is shared by every instance and open form, so it
        /// relies on the before/after pair of one update running back to back.
        /// </summary>
        private static int groupCode = -1;

        /// <summary>
        /// Rebuilds the dynamic control state each time a group record is shown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The U_InspDays user data source only exists once the form has been extended. Reading
            // it throws on a form that has not been extended yet, and that exception starts the
            // one-time update.
            try
            {
                form.DataSources.UserDataSources.Item("U_InspDays");
            }
            catch
            {
                var formUpdater = new ItemGroupFormUpdater();
                formUpdater.UpdateForm(form, SAPFormIDs.Item_Groups);
                // Returns to the first pane after the updater has added its items.
                form.PaneLevel = 1;
            }

            BatchTreacebilityBindingHelper.InitUDS(form);
            // Each inheritance flag below picks between enabled and disabled binding. Only an
            // exact "N" gives enabled; "Y", an empty value or any other value gives disabled.
            if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_Inherit", 0).Trim() == "N")
            {
                BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.Enabled, "OITB", form);
            }
            else
            {
                BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.Disabled, "OITB", form);
            }

            if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritSerial", 0).Trim() == "N")
            {
                BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.Enabled, "OITB", form);
            }
            else
            {
                BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.Disabled, "OITB", form);
            }

            if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritBatch", 0).Trim() == "N")
            {
                BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.Enabled, "OITB", form);
            }
            else
            {
                BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.Disabled, "OITB", form);
            }

            if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritQueue", 0).Trim() == "N")
            {
                BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.Enabled, "OITB", form);
            }
            else
            {
                BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.Disabled, "OITB", form);
            }

            if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritStatus", 0).Trim() == "N")
            {
                BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.Enabled, "OITB", form);
            }
            else
            {
                BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.Disabled, "OITB", form);
            }

            // Only an "N" formula flag binds to the OITB table; otherwise the controls go to user
            // data sources with an empty argument.
            if (form.DataSources.DBDataSources.Item("OITB").GetValue("U_InheritFmla", 0).Trim() == "N")
            {
                ItemGroupTools.BindDataSource("OITB", form);
            }
            else
            {
                ItemGroupTools.BindUDS("", form);
            }
            // Runs after the bindings above, so it reads the checkbox states they produce.
            SetInheritGenerateBatchesEditable(form);

            SetCostingControls(form);
        }

        /// <summary>
        /// The cost type combo can be edited only when the group does not take its cost type from
        /// general settings. The price list combo also needs cost type PL or PN. For example, flag
        /// "N" with type "PL" enables both, while flag "N" with type "ST" enables only the cost
        /// type.
        /// </summary>
        private void SetCostingControls(Form frm)
        {
            var formDataSource = frm.DataSources;
            var dbDataSources = formDataSource.DBDataSources;
            var activeDbDataSource = dbDataSources.Item("OITB");
            var formItems = frm.Items;
            var costTypeItem = formItems.Item("DCDTypeCmb");
            var costTypeCombo = costTypeItem.Specific as ComboBox;
            var priceListItem = formItems.Item("DCDPLIdCmb");
            var priceListCombo = priceListItem.Specific as ComboBox;

            // The finally block releases every COM object fetched above, even if a read fails. The
            // form itself belongs to the caller and is not released here.
            try
            {
                var inheritGroupSettingsAsString = activeDbDataSource.GetValue("U_InhCstTpFromGenSet", 0).ToString().Trim();
                var defaultCostTypeAsString = activeDbDataSource.GetValue("U_DfltCostType", 0).ToString().Trim();

                costTypeItem.Enabled = (inheritGroupSettingsAsString != "Y");
                priceListItem.Enabled = (inheritGroupSettingsAsString != "Y") && (defaultCostTypeAsString == "PL" || defaultCostTypeAsString == "PN");
            }
            finally
            {
                Memory.ReleaseComObject(priceListCombo);
                Memory.ReleaseComObject(priceListItem);
                Memory.ReleaseComObject(costTypeCombo);
                Memory.ReleaseComObject(costTypeItem);
                Memory.ReleaseComObject(formItems);
                Memory.ReleaseComObject(activeDbDataSource);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(formDataSource);
            }
        }

        /// <summary>
        /// Makes the generate-batches-on-completion checkbox and its label read-only while the
        /// group inherits from batch management. Otherwise the checkbox is editable, and the label
        /// follows the checkbox's checked state.
        /// </summary>
        private void SetInheritGenerateBatchesEditable(Form form)
        {
            // Freezing stops the form from redrawing during the attribute changes. The finally
            // block always unfreezes it, so an error cannot leave the form frozen.
            form.Freeze(true);
            var formItems = form.Items;
            var chkInheritFromBatchMgmtItem = formItems.Item("inhFrmCbx");
            var chkInheritFromBatchMgmt = (chkInheritFromBatchMgmtItem.Specific as CheckBox);
            var chkGenBatchOnCompletionItem = formItems.Item("btchCrCbx");
            var chkGenBatchOnCompletion = (chkGenBatchOnCompletionItem.Specific as CheckBox);
            var lblGenBatchOnCompletionItem = formItems.Item("BCrtecom");

            try
            {
                if (chkInheritFromBatchMgmt.Checked)
                {
                    // The mode argument -1 applies the editable setting across all form modes.
                    chkGenBatchOnCompletionItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    lblGenBatchOnCompletionItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    chkGenBatchOnCompletionItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    lblGenBatchOnCompletionItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, chkGenBatchOnCompletion.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(chkInheritFromBatchMgmt);
                Memory.ReleaseComObject(chkGenBatchOnCompletion);
                Memory.ReleaseComObject(chkInheritFromBatchMgmtItem);
                Memory.ReleaseComObject(lblGenBatchOnCompletionItem);
                Memory.ReleaseComObject(chkGenBatchOnCompletionItem);
                Memory.ReleaseComObject(formItems);
            }
        }

        /// <summary>
        /// Validates a new group before it is added; calling SetBubbleEvent with false refuses the
        /// add with the given message. A setting is checked whenever its flag is anything other
        /// than "Y", so an empty flag is validated too.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var formDataSources = form.DataSources;
            var dbDataSources = formDataSources.DBDataSources;
            var dbDataSource = dbDataSources.Item("OITB");

            try
            {
                // Regex is the pattern used for U_ShelfTime. Its named groups Days and Hours are
                // read below, and Convert.ToInt32 needs them to hold digits.
                var rx = new Regex(Regex);
                if (dbDataSource.GetValue("U_Inherit", 0).Trim() != "Y")
                {
                    var shelfTime = dbDataSource.GetValue("U_ShelfTime", 0).Trim();
                    bool match = rx.IsMatch(shelfTime);
                    if (!match)
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeValidation"));
                        return;
                    }

                    var expiry = dbDataSource.GetValue("U_Expiry", 0).Trim();
                    var consume = dbDataSource.GetValue("U_Consume", 0).Trim();
                    // The warning period comes from U_ExpWarn when expiry is on. If consumption is
                    // also on, U_ConsWarn overwrites it, so the consumption value wins when both
                    // are "Y".
                    int expWarn = 0;
                    if (expiry == "Y") expWarn = Convert.ToInt32(dbDataSource.GetValue("U_ExpWarn", 0));
                    if (consume == "Y") expWarn = Convert.ToInt32(dbDataSource.GetValue("U_ConsWarn", 0));

                    var days = Convert.ToInt32(rx.Match(shelfTime).Groups["Days"].Value);
                    // With zero days and no warning period, only a shelf time whose hours are also
                    // zero is refused. Otherwise days must be at least the warning period: 10 days
                    // with a 14-day warning is refused, and 14 with 14 passes.
                    if (days == 0 && expWarn == 0)
                    {
                        if (Convert.ToInt32(rx.Match(shelfTime).Groups["Hours"].Value) == 0) SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeWarningValidation"));
                    }
                    else
                    {
                        if (days < expWarn) SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeWarningValidation"));
                    }
                }
                // There is no return after the failures from here on, so the later checks still
                // run after an earlier one fails.
                if (dbDataSource.GetValue("U_InheritSerial", 0).Trim() != "Y")
                {
                    if (String.IsNullOrEmpty(dbDataSource.GetValue("U_SrlTmpl", 0).Trim()))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SerialTemplateMustBeFilled"));
                    }
                }
                if (dbDataSource.GetValue("U_InheritBatch", 0).Trim() != "Y")
                {
                    if (String.IsNullOrEmpty(dbDataSource.GetValue("U_BtchTmpl", 0).Trim()))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateMustBeFilled"));
                    }
                }
                if (dbDataSource.GetValue("U_InhCstTpFromGenSet", 0).Trim() != "Y")
                {
                    var defaultCostType = dbDataSource.GetValue("U_DfltCostType", 0).Trim();
                    // A missing cost type stops the remaining checks, because the price list rule
                    // below depends on it.
                    if (String.IsNullOrEmpty(defaultCostType))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_DefaultCostTypeMustBeDefined"));
                        return;
                    }

                    var defaultPriceList = dbDataSource.GetValue("U_DfltCostPriceList", 0).Trim();
                    // Cost types PL and PN are the ones that need a default price list; the
                    // load-time control logic uses the same pair.
                    if (defaultCostType == "PL" || defaultCostType == "PN")
                    {
                        if (String.IsNullOrEmpty(defaultPriceList))
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_DefaultPriceListMustBeDefined"));
                        }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(dbDataSource);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(formDataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs the same checks for an update, but a different shelf time rule applies and most
        /// failures return at once. It first records the group code for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var formDataSources = form.DataSources;
            var dbDataSources = formDataSources.DBDataSources;
            var dbDataSource = dbDataSources.Item("OITB");

            try
            {
                var rx = new Regex(Regex);
                // Stored before any validation. A refused update still leaves a value here, and it
                // stays until the next after-update handler resets it.
                groupCode = Convert.ToInt32(dbDataSource.GetValue("ItmsGrpCod", 0).Trim());
                if (dbDataSource.GetValue("U_Inherit", 0).Trim() != "Y")
                {
                    var shelfTime = dbDataSource.GetValue("U_ShelfTime", 0).Trim();
                    bool match = rx.IsMatch(shelfTime);
                    if (!match)
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeValidation"));
                        return;
                    }

                    var expiry = dbDataSource.GetValue("U_Expiry", 0).Trim();
                    var consume = dbDataSource.GetValue("U_Consume", 0).Trim();
                    int expWarn = 0;
                    if (expiry == "Y") expWarn = Convert.ToInt32(dbDataSource.GetValue("U_ExpWarn", 0));
                    if (consume == "Y") expWarn = Convert.ToInt32(dbDataSource.GetValue("U_ConsWarn", 0));


                    var days = Convert.ToInt32(rx.Match(shelfTime).Groups["Days"].Value);
                    // On update, zero days always passes. Otherwise days must exceed the warning
                    // period: 14 days with a 14-day warning is refused here, although the add
                    // check accepts it.
                    if (days != 0 || expWarn != 0)
                    {
                        if (days <= expWarn && days != 0)
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeWarningValidation"));
                            return;
                        }
                    }
                }
                if (dbDataSource.GetValue("U_InheritSerial", 0).Trim() != "Y")
                {
                    if (String.IsNullOrEmpty(dbDataSource.GetValue("U_SrlTmpl", 0).Trim()))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SerialTemplateMustBeFilled"));
                        return;
                    }
                }
                if (dbDataSource.GetValue("U_InheritBatch", 0).Trim() != "Y")
                {
                    if (String.IsNullOrEmpty(dbDataSource.GetValue("U_BtchTmpl", 0).Trim()))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateMustBeFilled"));
                        return;
                    }
                }
                if (dbDataSource.GetValue("U_InhCstTpFromGenSet", 0).Trim() != "Y")
                {
                    var defaultCostType = dbDataSource.GetValue("U_DfltCostType", 0).Trim();
                    // No return here. An empty cost type is neither PL nor PN, so the price list
                    // check that follows is skipped.
                    if (String.IsNullOrEmpty(defaultCostType))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_DefaultCostTypeMustBeDefined"));
                    }

                    var defaultPriceList = dbDataSource.GetValue("U_DfltCostPriceList", 0).Trim();
                    if (defaultCostType == "PL" || defaultCostType == "PN")
                    {
                        if (String.IsNullOrEmpty(defaultPriceList))
                        {
                            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemGroup_DefaultPriceListMustBeDefined"));
                        }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(dbDataSource);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(formDataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Asks the costing query whether the stored costing settings of group GrpNum differ from
        /// the data derived from them. Returns false when the query yields no row or when
        /// IsDifferent is 0, and true otherwise. The using block disposes the recordset on every
        /// path.
        /// </summary>
        private bool DetectChangesOnCostingProperties(string GrpNum)
        {
            using (var recordset = new CostingBaseQueries().DetectChangesOnCostingProperties("", Convert.ToInt32(GrpNum)))
            {
                if (recordset.RecordCount == 0)
                {
                    return false;
                }
                if (recordset.Fields.Item("IsDifferent").Value == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// After a saved update, asks the user whether to propagate the changed costing data. The
        /// synchronizer runs only after a Yes and only when a group code was captured.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var keyString = businessObjectInfo.ObjectKey;
                // Pulls the digits between "Number>" and "</" out of the object key, so a key
                // containing "Number>105</" yields "105". If nothing matches, the result is empty,
                // the conversion in DetectChangesOnCostingProperties throws, and the catch below
                // reports the error.
                var rx = new Regex(@"Number>(?<numb>\d*)</");
                var num = rx.Match(keyString).Groups["numb"].Value;
                if (DetectChangesOnCostingProperties(num))
                {
                    // Button 2 ("No") is the default. The call returns 1 only when the user picks
                    // "Yes".
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CostingDataOnItemGroupChanged"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                    {
                        if (groupCode != -1)
                        {
                            // Uses the code stored by OnFormDataUpdateBefore rather than the one
                            // parsed from the key.
                            var synchronizer = new ItemGroupDataSynchronizer(String.Empty, groupCode);
                            if (!synchronizer.Synchronize())
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemGroup_CostingDataUpdateFailure");
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_ItemGroup_CostingDataUpdateSuccess");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Resetting here, even after an error or a "No", stops a stale code from carrying
                // over into a later update.
                groupCode = -1;
            }
        }

        /// <summary>
        /// Lets the base class route only events raised by the item groups form type to this
        /// handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == SAPFormIDs.Item_Groups;
        }
    }
}
