/*
 * Handles SAP Business One data events for the item costing form: before add, update and delete it
 * rebuilds an IItemCosting document from the form and cancels the event with SetBubbleEvent(false)
 * when validation or recalculation fails. Update is split across two events that share the
 * tempForm and tempUdo fields, so OnFormDataUpdateBefore must run first: it recalculates costs,
 * writes them to the form and leaves the form frozen. OnFormDataUpdateAfter then revalues the item
 * through RollOverRevaluator when the standard cost category was saved on the default revision,
 * reloads the form and unfreezes it. Load events maintain a "Load" user data source and set up the
 * cost holders and matrix columns.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Costing.Revaluators;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    [EnableEvent("DORBEFEN_ItmCst")]
    internal partial class ItemCostingDataEventHandler : ApplicationDataEvent
    {
        public ItemCostingDataEventHandler()
        {
        }

        /// <summary>
        /// Rebuilds the document from the form and lets LoadToFormBeforeAdd validate it and write
        /// it back; a false result or any exception cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    // Freezing stops redraws while the document reads and writes the form; the
                    // finally block unfreezes it on every path, including failures.
                    form.Freeze(true);
                    // The "as" cast gives null if the factory returns something that is not
                    // IItemCosting; the next line would then throw, and the catch block cancels
                    // the add.
                    IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, Core.ObjectTypes.Costing) as IItemCosting;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // Passing false stops the add from reaching the database.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception x)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", x.Message);
                    ExceptionHandler.RegisterError(x.Message, true, x);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Runs after a successful add and clears the item name, unit, version and batch size
        /// fields so the next entry starts empty; batch size is reset to "0", not to an empty
        /// string.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    // All four resets share one catch, so if one data source is missing the error
                    // is ignored and the sources after it keep their old values.
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCBtSize").ValueEx = "0";
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Keeps the form in tempForm instead of a using block so that OnFormDataUpdateAfter can
        /// finish the work and dispose it; on success the form stays frozen until then.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentDisposableForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, Core.ObjectTypes.Costing) as IItemCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // For a BOM item, costs are recalculated one costing detail at a time; other items
                // use the document-wide recalculation in the else branch.
                if (tempUdo.DS_IsBom)
                {
                    if (CostingTools.GetIsItemCostManagedPerWarehouse(string.Empty))
                    {
                        // Only used details are recalculated; details of type "AC" and "AN" are
                        // skipped.
                        foreach (var x in tempUdo.CostingDetails.Where(cd => cd.DS_IsUsed && cd.U_Type != "AC" && cd.U_Type != "AN"))
                        {
                            x.Recalculate();
                            List<string> whsCodes = new List<string> { x.U_WhsCode };
                            // Rolled costs are neutralized and recalculated for the warehouse of
                            // this detail only; with three matching details in warehouses A, B and
                            // A, warehouse A is rolled twice.
                            tempUdo.NeutralizeRolledCosts(whsCodes);
                            tempUdo.RecalculateRolledCosts(whsCodes);
                        }
                    }
                    else
                    {
                        foreach (var x in tempUdo.CostingDetails.Where(cd => cd.DS_IsUsed && cd.U_Type != "AC" && cd.U_Type != "AN"))
                        {
                            x.Recalculate();
                            // Without per-warehouse costing, null is passed instead of a warehouse
                            // list, and the rolled costs are still recomputed once for every
                            // matching detail.
                            tempUdo.NeutralizeRolledCosts(null);
                            tempUdo.RecalculateRolledCosts(null);
                        }
                    }
                }
                else
                {
                    // Non-BOM items use the parameterless overloads, which run once for the whole
                    // document.
                    tempUdo.RecalculateCostingDetails();
                    tempUdo.NeutralizeRolledCosts();
                    tempUdo.RecalculateRolledCosts();
                }

                // On failure the form is unfrozen and disposed here, because OnFormDataUpdateAfter
                // is not expected to clean up after a cancelled update.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    tempForm.Dispose();
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception x)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", x.Message);
                ExceptionHandler.RegisterError(x.Message, true, x);
                tempForm.Freeze(false);
                tempForm.Dispose();
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Disposes the form stored by OnFormDataUpdateBefore at the end of the using block.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = tempForm)
            {
                // Revaluation runs only when the update succeeded, this form has a total cost
                // entry (set during load for category "000"), the category is "000" and the item
                // revision is flagged as costing default.
                if (businessObjectInfo.ActionSuccess
                    && ItemCostingForm.TotalCostHolder.ContainsKey(businessObjectInfo.FormUID)
                    && tempUdo.U_CostCategoryCode == "000"
                    && IsCostingDefaultRevision(tempUdo.U_ItemCode, tempUdo.U_RevCode))
                {
                    try
                    {
                        if (tempUdo.DS_IsBom)
                        {
                            // Where is lazy, so CheckBomDefaultRouting runs while the loop
                            // enumerates; only used roll-ups whose routing is the BOM default
                            // routing are revalued.
                            var rollups = tempUdo.RolledCostPrecision.Where(x => x.DS_IsUsed && CostingTools.CheckBomDefaultRouting("", tempUdo.DS_BomTableCode, x.U_RtgCode));
                            if (CostingTools.GetIsItemCostManagedPerWarehouse(""))
                            {
                                foreach (var x in rollups)
                                {
                                    // Only warehouses already recorded in this form's
                                    // TotalCostHolder entry are revalued; others are skipped
                                    // silently.
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(x.U_WhsCode))
                                    {
                                        // Revalues the item in this warehouse to the roll-up total
                                        // DS_TCTotal.
                                        var revaluator = new RollOverRevaluator("", tempUdo.U_ItemCode, x.DS_TCTotal, x.U_WhsCode);
                                        var result = revaluator.Revaluate();
                                        // A failed revaluation is logged with a translated message
                                        // and shown on the status bar, and the loop goes on with
                                        // the remaining roll-ups.
                                        if (!result.Success)
                                        {
                                            result.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, x.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, x.U_WhsCode);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var x in rollups)
                                {
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(x.U_WhsCode))
                                    {
                                        // Without per-warehouse costing the revaluator gets an
                                        // empty warehouse, although the holder lookup above still
                                        // filters by the roll-up's U_WhsCode.
                                        var revaluator = new RollOverRevaluator("", tempUdo.U_ItemCode, x.DS_TCTotal, "");
                                        var result = revaluator.Revaluate();
                                        if (!result.Success)
                                        {
                                            result.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, x.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, x.U_WhsCode);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For non-BOM items every used roll-up qualifies, with no routing
                            // check.
                            var rollups = tempUdo.RolledCostPrecision.Where(x => x.DS_IsUsed);

                            if (CostingTools.GetIsItemCostManagedPerWarehouse(""))
                            {
                                foreach (var x in rollups)
                                {
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(x.U_WhsCode))
                                    {
                                        var revaluator = new RollOverRevaluator("", tempUdo.U_ItemCode, x.DS_TCTotal, x.U_WhsCode);
                                        var result = revaluator.Revaluate();
                                        if (!result.Success)
                                        {
                                            result.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, x.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, x.U_WhsCode);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var x in rollups)
                                {
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(x.U_WhsCode))
                                    {
                                        var revaluator = new RollOverRevaluator("", tempUdo.U_ItemCode, x.DS_TCTotal, "");
                                        var result = revaluator.Revaluate();
                                        if (!result.Success)
                                        {
                                            result.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, x.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, x.U_WhsCode);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // An exception stops the remaining revaluations; it is logged and shown
                        // directly on the application status bar.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    // Rebuilds the total cost snapshot from the saved document, even when some
                    // revaluations failed, so later updates compare against the new totals.
                    ItemCostingTools.InitializeTotalCostHolder(businessObjectInfo.FormUID, tempUdo);
                }

                try
                {
                    // Add throws when "Load" already exists, which is why the error is ignored;
                    // the later assignment then works on either the new or the existing source.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Unfreezes the form that OnFormDataUpdateBefore froze; the catch below also
                    // unfreezes so the form never stays frozen after an error.
                    tempForm.Freeze(false);
                }
                catch (System.Exception x)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", x.Message);
                    ExceptionHandler.RegisterError(x.Message, true, x);
                    tempForm.Freeze(false);
                }

                try
                {
                    // Sets the "Load" flag to "7" once the form has been reloaded;
                    // OnFormDataLoadBefore resets it to "0".
                    tempForm.DataSources.UserDataSources.Item("Load").ValueEx = "7";
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds the document and asks CanDelete; a refusal or any exception cancels the delete
        /// and shows the document's error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    form.Freeze(true);
                    IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, Core.ObjectTypes.Costing) as IItemCosting;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // Clears the same display fields as after an add, before the delete
                            // goes ahead; a missing data source is ignored and stops the remaining
                            // resets.
                            form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = string.Empty;
                            form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = string.Empty;
                            form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = string.Empty;
                            form.DataSources.UserDataSources.Item("OITCBtSize").ValueEx = "0";
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
                catch (System.Exception x)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", x.Message);
                    ExceptionHandler.RegisterError(x.Message, true, x);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Resets the "Load" flag to "0" before a record is loaded; if Item throws because the
        /// source does not exist, it is created with length 5 and then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    form.DataSources.UserDataSources.Item("Load").ValueEx = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").ValueEx = "0";
                }
            }
        }

        /// <summary>
        /// After a record loads, rebuilds the document, sets up the matrices, writes the document
        /// back and stores cost snapshots that later updates check against.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    form.Freeze(true);
                    IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, Core.ObjectTypes.Costing) as IItemCosting;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // The matrix and column setup is skipped when the item has no warehouse rows,
                    // but a status message is shown and the rest of the load still runs.
                    if (IsAtLeastOneWarehouseDefined(udo.U_ItemCode))
                    {
                        ItemCostingGuiTools.UpdateCostingDetailsTypes(udo);
                        ItemCostingGuiTools.UpdateCoproductsScrapTypes(udo);
                        ItemCostingGuiTools.SetCostingDetailsMatrix(form, udo);
                        ItemCostingGuiTools.SetCostingDetailsColumns(form, udo);
                        ItemCostingGuiTools.SetCoproductsColumns(form, udo);
                        ItemCostingGuiTools.SetScrapColumns(form, udo);
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_CostRollUp_ThereAreNoWarehousesDefinedForThisItem");
                    }

                    //In standard valuation method there is no need for update cost button on item costing for standard cost category
                    if (udo.U_CostCategoryCode == "000" && udo.DS_ItemValuationMethod == "S")
                        form.Items.Item("UpdCstBtn").Visible = false;
                    else
                        form.Items.Item("UpdCstBtn").Visible = true;

                    (udo as UIUDOBean).LoadToForm(form);
                    // Switches to OK mode so writing the document back does not leave the form in
                    // update mode; view mode is kept so read-only forms stay read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    // The cost snapshot is stored on every load, while the total cost snapshot is
                    // stored only for category "000", which is the condition OnFormDataUpdateAfter
                    // checks.
                    ItemCostingTools.InitializeCostHolder(businessObjectInfo.FormUID, udo);

                    if (udo.U_CostCategoryCode == "000")
                    {
                        ItemCostingTools.InitializeTotalCostHolder(businessObjectInfo.FormUID, udo);
                    }
                }
                catch (System.Exception x)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", x.Message);
                    ExceptionHandler.RegisterError(x.Message, true, x);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Limits this handler to the item costing form type, the same value as the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmCst";
        }

        /// <summary>
        /// Queries OITW for rows with this item code and returns true when at least one warehouse
        /// row exists.
        /// </summary>
        private bool IsAtLeastOneWarehouseDefined(string itemCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "OITW";
            qm.SetSimpleResultFields("WhsCode");
            qm.SetSimpleWhereFields("ItemCode");
            using (var recordSet = qm.ExecuteSimpleParameters("", itemCode))
            {
                if (recordSet.RecordCount == 0)
                    return false;
                return true;
            }
        }

        private bool IsCostingDefaultRevision(string itemCode, string revCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_IDT1";
            qm.SetSimpleResultFields("U_IsCostingDefault");
            qm.SetSimpleWhereFields("U_ParentItemCode", "U_Code");
            using (var recordSet = qm.ExecuteSimpleParameters("", itemCode, revCode))
            {
                if (recordSet.RecordCount == 0)
                    return false;
                return recordSet.Fields.Item("U_IsCostingDefault").Value.ToString() == "Y";
            }
        }
    }
}
