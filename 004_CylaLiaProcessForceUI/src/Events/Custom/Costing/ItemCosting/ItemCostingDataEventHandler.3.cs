/*
 * Handles the data events of the item costing form (add, update, delete and load), each time
 * building a fresh item costing document from the factory, filling it from the form with
 * LoadFromForm, then validating, recalculating or writing values back. On a failed check or an
 * exception, a before-event handler shows a status bar message, registers the error and calls
 * SetBubbleEvent(false) to cancel the operation. Update is split across two events that share the
 * tempForm and tempUdo fields: the before handler recalculates costs and leaves the form frozen.
 * The after handler revalues stock whose stored total changed, reloads the form, unfreezes it and
 * disposes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Helpers.ClassWrappers;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;

using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Costing.Revaluators;
using ItemCostingGuiTools = CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting.ItemCostingTools;

using CylaLia.ProcessForce.API;

using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    /// <summary>
    /// The attribute argument is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmCst")]
    class ItemCostingDataEventHandler : ApplicationDataEvent
    {
        public ItemCostingDataEventHandler() : base() { }

        /// <summary>
        /// Before an add, the form content is copied into a new document and written back through
        /// LoadToFormBeforeAdd. A false result cancels the add and shows the document's
        /// ErrorDescription. The form is frozen for the whole step and unfrozen in finally, so an
        /// early cancel or exception cannot leave it frozen.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    form.Freeze(true);

                    //Set variables
                    IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;

                    // LoadFromForm must run first: the validation below works on the values read
                    // here, not on the form directly.
                    udo.LoadFromForm(form);

                    // Only a false return cancels; the document's own ErrorDescription is the text
                    // shown to the user.
                    if (!udo.LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[1] { udo.ErrorDescription });
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[1] { ex.Message});
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
        }

        /// <summary>
        /// After a successful add, the four unbound user data sources are reset so the form is
        /// ready for the next entry. OITCBtSize is set to "0" rather than empty. Any exception,
        /// such as a missing data source, is swallowed because the add has already succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    //Clear User Datasources
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCBtSize").ValueEx = "0";
                }
                catch { }
            }
        }

        /// <summary>
        /// State carried from OnFormDataUpdateBefore to OnFormDataUpdateAfter on this handler
        /// instance. The after handler reads both fields without null checks, so it depends on the
        /// before handler having assigned them first.
        /// </summary>
        DisposableForm tempForm;
        IItemCosting tempUdo;

        /// <summary>
        /// Unlike the other handlers, the form is not wrapped in using here. On success it must
        /// stay frozen and undisposed so OnFormDataUpdateAfter can finish with it. Only on failure
        /// does this method unfreeze and dispose it before cancelling.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentDisposableForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;

                tempUdo.LoadFromForm(tempForm);

                // Only costing details that are in use and whose U_Type is neither "AC" nor "AN"
                // are recalculated in the BOM case. After each one, rolled costs are neutralized
                // and recalculated. With per-warehouse costing, each pass is limited to that
                // detail's own warehouse. For example, qualifying details in warehouses 01, 02 and
                // 01 re-roll 01, then 02, then 01 again.
                if (tempUdo.DS_IsBom)
                {
                    if (CostingTools.GetIsItemCostManagedPerWarehouse(string.Empty))
                    {
                        foreach (var cd in tempUdo.CostingDetails.Where(cd => cd.DS_IsUsed && cd.U_Type != "AC" && cd.U_Type != "AN"))
                        {
                            cd.Recalculate();

                            var warehouses = new List<string>();
                            warehouses.Add(cd.U_WhsCode);
                            tempUdo.NeutralizeRolledCosts(warehouses);
                            tempUdo.RecalculateRolledCosts(warehouses);
                        }
                    }
                    else
                    {
                        // Without per-warehouse costing, null is passed as the warehouse list, and
                        // the full neutralize-and-recalculate runs once for every qualifying
                        // detail.
                        foreach (var cd in tempUdo.CostingDetails.Where(cd => cd.DS_IsUsed && cd.U_Type != "AC" && cd.U_Type != "AN"))
                        {
                            cd.Recalculate();
                            tempUdo.NeutralizeRolledCosts(null);
                            tempUdo.RecalculateRolledCosts(null);
                        }
                    }
                }
                else
                {
                    // Items that are not BOMs use the parameterless overloads: all costing details
                    // first, then one neutralize and recalculate of the rolled costs.
                    tempUdo.RecalculateCostingDetails();
                    tempUdo.NeutralizeRolledCosts();
                    tempUdo.RecalculateRolledCosts();
                }

                // Writes the recalculated values onto the form before saving. A false result
                // cancels the update, and the form is released here because the after event will
                // not need it.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1] { tempUdo.ErrorDescription });
                    tempForm.Freeze(false);
                    tempForm.Dispose();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception also unfreezes and disposes the form and cancels the update, so
                // OnFormDataUpdateAfter is not expected to run with a half-prepared tempUdo.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
                tempForm.Dispose();
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs on the form and document kept by OnFormDataUpdateBefore, and disposes the form at
        /// the end through using. Stock revaluation is attempted only when the update succeeded,
        /// TotalCostHolder has an entry for this form, the cost category is "000" and the revision
        /// is the item's costing default.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = tempForm)
            {
                if (businessObjectInfo.ActionSuccess && ItemCostingForm.TotalCostHolder.ContainsKey(businessObjectInfo.FormUID) && tempUdo.U_CostCategoryCode == "000" && IsCostingDefaultRevision(tempUdo.U_ItemCode, tempUdo.U_RevCode))
                {
                    try
                    {
                        if (tempUdo.DS_IsBom)
                        {
                            // For BOM items, only rolled cost precision rows that are in use and
                            // whose routing passes CheckBomDefaultRouting for the BOM table are
                            // considered.
                            IEnumerable<IItemCostingRolledCostPrecision> warehouseRolledCostPrecisions = tempUdo.RolledCostPrecision
                                .Where(x => (x.DS_IsUsed && CostingTools.CheckBomDefaultRouting(string.Empty, tempUdo.DS_BomTableCode, x.U_RtgCode)));
                            if (CostingTools.GetIsItemCostManagedPerWarehouse(string.Empty))
                            {
                                foreach (IItemCostingRolledCostPrecision warehouse in warehouseRolledCostPrecisions)
                                {
                                    // A warehouse is revalued only if its total was captured in
                                    // TotalCostHolder and now differs. Example: a stored 10.00 for
                                    // warehouse 01 and a new DS_TCTotal of 12.50 revalue warehouse
                                    // 01 at 12.50. If the values are equal or the warehouse was
                                    // never captured, nothing happens.
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(warehouse.U_WhsCode) && warehouse.DS_TCTotal != ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID][warehouse.U_WhsCode])
                                    {
                                        Result res_rollOver = new RollOverRevaluator(string.Empty, tempUdo.U_ItemCode, warehouse.DS_TCTotal, warehouse.U_WhsCode).Revaluate();
                                        // A failed revaluation is registered and shown, but the
                                        // loop carries on with the remaining warehouses.
                                        if (!res_rollOver.Success)
                                        {
                                            res_rollOver.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, warehouse.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", new object[2] { tempUdo.U_ItemCode, warehouse.U_WhsCode });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (IItemCostingRolledCostPrecision warehouse in warehouseRolledCostPrecisions)
                                {
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(warehouse.U_WhsCode) && warehouse.DS_TCTotal != ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID][warehouse.U_WhsCode])
                                    {
                                        // Without per-warehouse costing, the revaluator gets an
                                        // empty warehouse code, while the error message still
                                        // names the row's warehouse.
                                        Result res_rollOver = new RollOverRevaluator(string.Empty, tempUdo.U_ItemCode, warehouse.DS_TCTotal, string.Empty).Revaluate();
                                        if (!res_rollOver.Success)
                                        {
                                            res_rollOver.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, warehouse.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", new object[2] { tempUdo.U_ItemCode, warehouse.U_WhsCode });
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Items that are not BOMs skip the routing check; every in-use
                            // precision row is compared.
                            IEnumerable<IItemCostingRolledCostPrecision> warehouseRolledCostPrecisions = tempUdo.RolledCostPrecision.Where(x => x.DS_IsUsed);
                            if (CostingTools.GetIsItemCostManagedPerWarehouse(string.Empty))
                            {
                                foreach (IItemCostingRolledCostPrecision warehouse in warehouseRolledCostPrecisions)
                                {
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(warehouse.U_WhsCode) && warehouse.DS_TCTotal != ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID][warehouse.U_WhsCode])
                                    {
                                        Result res_rollOver = new RollOverRevaluator(string.Empty, tempUdo.U_ItemCode, warehouse.DS_TCTotal, warehouse.U_WhsCode).Revaluate();
                                        if (!res_rollOver.Success)
                                        {
                                            res_rollOver.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, warehouse.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", new object[2] { tempUdo.U_ItemCode, warehouse.U_WhsCode });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (IItemCostingRolledCostPrecision warehouse in warehouseRolledCostPrecisions)
                                {
                                    if (ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID].ContainsKey(warehouse.U_WhsCode) && warehouse.DS_TCTotal != ItemCostingForm.TotalCostHolder[businessObjectInfo.FormUID][warehouse.U_WhsCode])
                                    {
                                        Result res_rollOver = new RollOverRevaluator(string.Empty, tempUdo.U_ItemCode, warehouse.DS_TCTotal, string.Empty).Revaluate();
                                        if (!res_rollOver.Success)
                                        {
                                            res_rollOver.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_ItemRevaluationError", tempUdo.U_ItemCode, warehouse.U_WhsCode));
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_ItemRevaluationError", new object[2] { tempUdo.U_ItemCode, warehouse.U_WhsCode });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception during revaluation is logged and shown but does not cancel
                        // anything, since the update has already been saved.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }

                    // Refreshes the stored totals from the updated document, so the next update
                    // compares against the new values. It also runs when an exception was caught
                    // above.
                    ItemCostingTools.InitializeTotalCostHolder(businessObjectInfo.FormUID, tempUdo);
                }

                try
                {
                    // Adding fails if "Load" already exists (OnFormDataLoadBefore may have created
                    // it); that exception is ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    // Writes the document back onto the form and unfreezes it. The catch also
                    // unfreezes it, so a failed reload does not leave the form frozen.
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[1] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    tempForm.Freeze(false);
                }

                try
                {
                    // Sets the "Load" flag to "7" after the reload. OnFormDataLoadBefore resets it
                    // to "0".
                    tempForm.DataSources.UserDataSources.Item("Load").ValueEx = "7";
                }
                catch { }
            }
        }

        /// <summary>
        /// Before a delete, the document's CanDelete decides whether to proceed. False cancels with
        /// the document's ErrorDescription. Otherwise, the same four user data sources cleared
        /// after an add are reset, with any error there ignored.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    form.Freeze(true);
                    
                    IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;
                    
                    udo.LoadFromForm(form);
                    
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[1] { udo.ErrorDescription });
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        //Clear User Datasources
                        try
                        {
                            form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = string.Empty;
                            form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = string.Empty;
                            form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = string.Empty;
                            form.DataSources.UserDataSources.Item("OITCBtSize").ValueEx = "0";
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[1] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
        }

        /// <summary>
        /// Makes sure the "Load" user data source exists and holds "0" before a record loads. If
        /// Item throws because the source is missing, it is created with length 5 and then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                //Set Load value to 0 first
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
        /// After a record loads, the matrix and column setup runs only if the item has at least one
        /// warehouse row. Otherwise an informational message is shown and the setup is skipped, but
        /// the document is still written to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            using (DisposableForm form = businessObjectInfo.CurrentDisposableForm)
            {
                try
                {
                    form.Freeze(true);

                    IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;

                    udo.LoadFromForm(form);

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

                    // The UpdCstBtn button is hidden only when the cost category is "000" and the
                    // valuation method is "S"; in every other case it is shown.
                    if (udo.U_CostCategoryCode == "000" && udo.DS_ItemValuationMethod == "S")
                        form.Items.Item("UpdCstBtn").Visible = false;
                    else
                        form.Items.Item("UpdCstBtn").Visible = true;

                    udo.LoadToForm(form);

                    // Forces OK mode after the values are written, so the loaded record is not
                    // treated as modified. View mode is left unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    { form.Mode = BoFormMode.fm_OK_MODE; }

                    // Captures the loaded costs per form UID. TotalCostHolder is filled only for
                    // category "000", which matches the category check in OnFormDataUpdateAfter.
                    ItemCostingTools.InitializeCostHolder(businessObjectInfo.FormUID, udo);

                    if (udo.U_CostCategoryCode == "000")
                    {
                        ItemCostingTools.InitializeTotalCostHolder(businessObjectInfo.FormUID, udo);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[1] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); }
            }
        }

        /// <summary>
        /// Restricts all handlers in this class to forms whose type is "DORBEFEN_ItmCst".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmCst";
        }

        #region Private Methods

        /// <summary>
        /// Queries OITW for rows with the given item code and returns true if at least one row
        /// comes back; the WhsCode values themselves are not read.
        /// </summary>
        private bool IsAtLeastOneWarehouseDefined(string itemCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OITW";
            qm.SetSimpleResultFields(new string[] { "WhsCode" });
            qm.SetSimpleWhereFields(new string[] { "ItemCode" });

            using (var rs = qm.ExecuteSimpleParameters(string.Empty, itemCode))
            {
                if (rs.RecordCount == 0) { return false; }
                return true;
            }
        }

        /// <summary>
        /// Looks up the revision row by parent item code and revision code. It returns false when
        /// no row exists. Otherwise it reads U_IsCostingDefault from the current record and returns
        /// true only if it equals "Y".
        /// </summary>
        private bool IsCostingDefaultRevision(string itemCode, string revCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_IDT1";
            qm.SetSimpleResultFields(new string[] { "U_IsCostingDefault" });
            qm.SetSimpleWhereFields(new string[] { "U_ParentItemCode", "U_Code" });

            using (var rs = qm.ExecuteSimpleParameters(string.Empty, itemCode, revCode))
            {
                if (rs.RecordCount == 0) { return false; }
                return rs.Fields.Item("U_IsCostingDefault").Value.ToString() == "Y";
            }
        }

        #endregion
    }
}
