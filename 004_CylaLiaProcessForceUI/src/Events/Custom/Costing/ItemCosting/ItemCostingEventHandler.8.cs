/*
 * Handles SAP Business One UI events for the item costing form whose type is DORBEFEN_ItmCst. Link
 * buttons and matrix links open related master data forms, the update button re-runs the costing,
 * and combo and validation events on the cost, coproduct and scrap matrices reset line costs, set
 * which cells can be edited, and push cost changes into the rolled cost precision rows. Every
 * handler builds a new IItemCosting from the factory, fills it with LoadFromForm, changes it, and
 * writes it back with LoadToForm, so the form itself carries the document between events. The only
 * other shared state is ItemCostingForm.CostHolder, a per-FormUID list of Cost values by
 * warehouse: the combo and validate handlers read and update it, and OnFormCloseAfter removes the
 * form's entry. The "Before" handlers call SetBubbleEvent(false) to stop the application's default
 * processing of an event.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Disposable.Controls;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against, so both
    /// name this one form.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItmCst")]
    class ItemCostingEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Fills validatingControls, which OnValidateAfter checks before it does any work.
        /// RldCPrMtx is in the list but has no branch of its own there, so a change in that matrix
        /// only reloads the document and writes it back to the form.
        /// </summary>
        public ItemCostingEventHandler() : base()
        {
            this.validatingControls = new List<string>();
            this.validatingControls.Add("CstDtsMtx");
            this.validatingControls.Add("CoprodMtx");
            this.validatingControls.Add("ScrapMtx");
            this.validatingControls.Add("RldCPrMtx");
        }

        /// <summary>
        /// Handles the four header link buttons. For RevCodLnk, CstCatLnk and DRtgCodLnk the
        /// default event is cancelled as soon as the document has loaded, even when nothing is
        /// opened afterwards. For ItmCodLnk the event is cancelled only when a bill of materials
        /// code is found, so otherwise it continues as usual.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            using (CylaLia.Core.UI.Disposable.Form.DisposableForm form = itemEvent.CurrentDisposableForm)
            {
                // Resolves the item details record from the header item code and opens it in form
                // DORBEFEN_1. When there is no item code, or the lookup leaves Code empty, nothing
                // opens.
                if (itemEvent.ItemUID == "RevCodLnk")
                {
                    try
                    {
                        // The document starts empty from the factory and is filled from the form's
                        // current data sources, so values the user has typed but not saved are
                        // included.
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        // Placed before any lookup, so once LoadFromForm succeeds the default link
                        // action never runs, even when no record is found to open.
                        base.SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(itemCosting.U_ItemCode))
                        {
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails);
                            itemDetails.GetByItemCode(itemCosting.U_ItemCode);
                            if (!string.IsNullOrEmpty(itemDetails.Code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code, ObjectTypes.ItemDetails, false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // If LoadFromForm throws, SetBubbleEvent has not run yet, so the default
                        // action still goes ahead after the error is registered.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                // Opens the cost category table named by DS_CostCategoryTableCode. When that code
                // is empty, the event is cancelled and nothing opens.
                if (itemEvent.ItemUID == "CstCatLnk")
                {
                    try
                    {
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        base.SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(itemCosting.DS_CostCategoryTableCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", itemCosting.DS_CostCategoryTableCode, ObjectTypes.CostCategoryTable, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                // Needs both the item code and the revision code to find a bill of materials for
                // that revision.
                if (itemEvent.ItemUID == "ItmCodLnk")
                {
                    try
                    {
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        if (!string.IsNullOrEmpty(itemCosting.U_ItemCode) && !string.IsNullOrEmpty(itemCosting.U_RevCode))
                        {
                            // GetBillOfMaterialsCode returns an empty string both for no match and
                            // for a failed lookup, so the single empty check below covers both
                            // cases.
                            string bomCode = GetBillOfMaterialsCode(itemCosting.U_ItemCode, itemCosting.U_RevCode);
                            if (!string.IsNullOrEmpty(bomCode))
                            {
                                // Cancelled only here. With no BOM code found, the press keeps
                                // bubbling to the default handler.
                                base.SetBubbleEvent(false);
                                FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterials, false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                // All four header values must be set, yet only DS_BomTableCode is passed on. It
                // opens form DORBEFEN_81, the same form the rtgCol link in the rolled cost matrix
                // opens.
                if (itemEvent.ItemUID == "DRtgCodLnk")
                {
                    try
                    {
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument("", ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        base.SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(itemCosting.U_ItemCode) &&
                            !string.IsNullOrEmpty(itemCosting.U_RevCode) &&
                            !string.IsNullOrEmpty(itemCosting.DS_BomTableCode) && !string.IsNullOrEmpty(itemCosting.DS_DefaultRoutingCode))
                        {

                            // The routing code is only part of the condition above; it is not
                            // passed to the opened form.
                            FormOpener.OpenMasterDataForm("DORBEFEN_81", itemCosting.DS_BomTableCode, ObjectTypes.BillOfMaterials, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
        }
        /// <summary>
        /// Uses the "Load" user data source as a countdown. While its value is above zero, each
        /// matrix load is cancelled and the value drops by one. For example, "2" cancels the next
        /// two loads (2→1, 1→0) and lets the third through. A missing data source or a non-numeric
        /// value throws inside the try and is swallowed, and then the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            using (CylaLia.Core.UI.Disposable.Form.DisposableForm form = itemEvent.CurrentDisposableForm)
            {
                try
                {
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").ValueEx);
                    if (load > 0)
                    {
                        base.SetBubbleEvent(false);
                        // Written back as a string because user data source values are text; the
                        // next event parses it again.
                        form.DataSources.UserDataSources.Item("Load").ValueEx = (load - 1).ToString();
                    }
                }
                catch { }
            }

        }

        /// <summary>
        /// Runs HandleFolder first for every item press, then handles the update costing button.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // HandleFolder checks the form type and the pressed item itself, so it is safe to call
            // for every press.
            HandleFolder(itemEvent);
            using (CylaLia.Core.UI.Disposable.Form.DisposableForm form = itemEvent.CurrentDisposableForm)
            {
                if (itemEvent.ItemUID == "UpdCstBtn")
                {
                    IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                    itemCosting.LoadFromForm(form);
                    // Items with standard valuation ("S") in cost category "000" skip the update
                    // entirely, without any message. Every other combination goes on.
                    if (!(itemCosting.DS_ItemValuationMethod == "S" && itemCosting.U_CostCategoryCode == "000"))
                    {
                        try
                        {
                            // The finally below unfreezes the form on every exit, including the
                            // early returns from the license server checks inside this try.
                            form.Freeze(true);
                            Result result = new Result();
                            // Dynamic costing uses Refresh2, but only after the data layer has
                            // been confirmed as initialized and able to return a connection.
                            // Without dynamic costing, Refresh is used with no such check.
                            if (CylaLia.ProcessForce.API.DynamicCosting.RollUp.DynamicCostingDataManager.IsDynamicCostingEnabled())
                            {
                                try
                                {
                                    // An uninitialized data layer shows the two configuration
                                    // messages plus a data-layer message and stops without
                                    // recalculating.
                                    if (DataLayer.GetLayerState() != DataLayerState.Initialized)
                                    {
                                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                        return;
                                    }
                                    else
                                    {
                                        // The connection serves only as a probe: a null result
                                        // stops with the configuration messages, and a real
                                        // connection is closed and disposed in the finally before
                                        // Refresh2 runs.
                                        var connection = DataLayer.GetConnection();
                                        try
                                        {
                                            if (connection == null)
                                            {
                                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                                return;
                                            }
                                        }
                                        finally
                                        {
                                            if (connection != null)
                                            {
                                                connection.Close();
                                                connection.Dispose();
                                            }
                                        }
                                    }

                                }
                                catch
                                {
                                    // Any exception while checking the data layer or connection is
                                    // shown as the same configuration messages and stops the
                                    // update. It is not registered with ExceptionHandler.
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                    return;
                                }
                                // Reached only when the data layer is initialized and a connection
                                // could be obtained.
                                result = itemCosting.Refresh2();
                            }
                            else
                            {
                                result = itemCosting.Refresh();
                            }
                            // On failure the message is shown on the status bar and also
                            // registered on the result. The form is not reloaded, so it keeps the
                            // values it had before the press.
                            if (!result.Success)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_UpdateCostingFailure");
                                result.Register(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_UpdateCostingFailure"));
                            }
                            else
                            {
                                // On success the recalculated document goes back to the form, and
                                // the form is put in update mode so the new values count as
                                // pending changes.
                                itemCosting.LoadToForm(form);
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from either refresh path are shown on the status bar and
                            // registered. The finally still unfreezes the form.
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Six independent try blocks, each guarded by a matrix and column check, so exactly one
        /// branch can match a given combo event. Each finally calls Freeze(false) whether or not
        /// its branch froze the form, and an error in one block does not stop the ones after it.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (DisposableForm form = itemEvent.CurrentDisposableForm)
            {
                try
                {
                    // A type change on a cost details line first clears its price list and cost.
                    // The new type then decides the new cost and which of columns 5, 6 and 7 can
                    // be edited on that row, and the rolled costs of the line's warehouse are
                    // rebuilt.
                    if (itemEvent.ItemUID == "CstDtsMtx" && itemEvent.ColUID == "typeCol")
                    {
                        string whsCode = "";
                        form.Freeze(true);
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        // Matrix rows count from 1 while document lines are addressed from 0, so
                        // row 3 selects line index 2.
                        itemCosting.CostingDetails.SetCurrentLine(itemEvent.Row - 1);
                        itemCosting.CostingDetails.U_PriceList = string.Empty;
                        itemCosting.CostingDetails.U_ItemCost = 0;
                        // Captured before the switch; it decides afterwards which warehouse's
                        // rolled cost precision rows are neutralized and recalculated.
                        whsCode = itemCosting.CostingDetails.U_WhsCode;
                        DisposableMatrix matrix = form.Items.Item("CstDtsMtx").Specific as DisposableMatrix;
                        switch (itemCosting.CostingDetails.U_Type)
                        {
                            // For AC and AN, a cost is read only for valuation F, A or B outside
                            // category "000". Any other combination leaves the cost at the 0 set
                            // above.
                            case "AC":
                            case "AN":
                                if (((itemCosting.DS_ItemValuationMethod == "F" || itemCosting.DS_ItemValuationMethod == "A") || itemCosting.DS_ItemValuationMethod == "B") && itemCosting.U_CostCategoryCode != "000")
                                {
                                    // With costs managed per warehouse, the line's warehouse is
                                    // passed in. Otherwise an empty warehouse is passed, so one
                                    // price serves every line.
                                    if (CostingTools.GetIsItemCostManagedPerWarehouse())
                                    {
                                        itemCosting.CostingDetails.U_ItemCost = CostingTools.GetCostingPrice(string.Empty, itemCosting.U_ItemCode, itemCosting.CostingDetails.U_WhsCode);
                                    }
                                    else
                                    {
                                        itemCosting.CostingDetails.U_ItemCost = CostingTools.GetCostingPrice(string.Empty, itemCosting.U_ItemCode, "");
                                    }
                                }
                                // Column 5 can be edited only for the PL and PN types, which are
                                // also the only types that fill U_PriceList.
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 5, false);
                                // Column rules for AC/AN: "S" with a BOM locks column 6 and leaves
                                // column 7 editable unless the category is "000" and the line's
                                // item is on stock. F/A/B with category "000" and a BOM opens
                                // column 6 and locks column 7. Every other case opens column 6
                                // unless the category is "000" and locks column 7. Example:
                                // valuation "A", category "100", no BOM → column 6 editable,
                                // column 7 locked.
                                if (itemCosting.DS_ItemValuationMethod == "S" && itemCosting.DS_IsBom)
                                {
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, false);
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, !(itemCosting.U_CostCategoryCode == "000" && itemCosting.CostingDetails.DS_IsItemOnStock));
                                }
                                else
                                {
                                    if (itemCosting.DS_ItemValuationMethod == "F" || itemCosting.DS_ItemValuationMethod == "A" || itemCosting.DS_ItemValuationMethod == "B")
                                    {
                                        if (itemCosting.U_CostCategoryCode == "000" && itemCosting.DS_IsBom)
                                        {
                                            matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, true);
                                            matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, false);
                                        }
                                        else
                                        {
                                            matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, itemCosting.U_CostCategoryCode == "000" ? false : true);
                                            matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, false);
                                        }
                                    }
                                    else
                                    {
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, itemCosting.U_CostCategoryCode == "000" ? false : true);
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, false);
                                    }
                                }
                                // U_WhenZero is cleared before the recalculation for AC/AN and
                                // ML/MN. PL/PN leave it as it was.
                                itemCosting.CostingDetails.U_WhenZero = 0;
                                itemCosting.CostingDetails.Recalculate();
                                
                                break;
                            // The first entry returned by GetPriceList becomes the line's default
                            // list, and the price for the header item is read from it. With no
                            // price lists, the list stays empty and the cost stays 0.
                            case "PL":
                            case "PN":
                                List<PriceList> priceList = ItemCostingTools.GetPriceList();
                                if (priceList.Count > 0)
                                {
                                    itemCosting.CostingDetails.U_PriceList = priceList[0].Id.ToString();
                                    itemCosting.CostingDetails.U_ItemCost = ItemCostingTools.GetPrice(itemCosting.U_ItemCode, itemCosting.CostingDetails.U_PriceList);
                                }
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 5, true);
                                // Column 6: outside standard valuation without a BOM, it is locked
                                // only in category "000". With a BOM, or under standard valuation,
                                // it is always editable. Column 7 is always locked for PL/PN.
                                if (itemCosting.DS_ItemValuationMethod != "S")
                                {
                                    if (itemCosting.DS_IsBom == false)
                                    {
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, itemCosting.U_CostCategoryCode == "000" ? false : true);
                                    }
                                    else
                                    {
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, true);
                                    }

                                }
                                else
                                {
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, true);
                                }
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, false);
                                itemCosting.CostingDetails.Recalculate();
                                break;
                            // Manual types unlock only column 7 and keep the cost at the 0 set
                            // above before recalculating.
                            case "ML":
                            case "MN":
                                itemCosting.CostingDetails.U_WhenZero = 0;
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 5, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, true);
                                itemCosting.CostingDetails.Recalculate();
                                break;
                            // Any other type changes no cell settings and skips Recalculate, but
                            // the price list and cost were already reset, and the warehouse step
                            // below still runs.
                            default:
                                break;
                        }
                        // Lines without a warehouse skip this step. Otherwise every rolled cost
                        // precision row of that warehouse is neutralized first and then rebuilt,
                        // and rows of other warehouses are left alone.
                        if (!string.IsNullOrEmpty(whsCode))
                        {
                            foreach (IItemCostingRolledCostPrecision child in itemCosting.RolledCostPrecision)
                            {
                                if (child.U_WhsCode == whsCode)
                                {
                                    child.Neutralize();
                                }
                            }
                            itemCosting.RecalculateRolledCostsForWarehouse(whsCode);
                            // The stored values for the warehouse follow the rebuilt line, so later
                            // edits are measured from the new cost.
                            if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                            {
                                // Takes the first stored Cost whose warehouse matches. When there
                                // is none, nothing is stored for that warehouse and the later
                                // validate handler also skips it.
                                Cost cost = ItemCostingForm.CostHolder[FormUID].Where(x => x.Warehouse == whsCode).FirstOrDefault();
                                if (cost != null)
                                {
                                    // The current line is set again before the totals are read, so
                                    // the values come from the edited row.
                                    itemCosting.CostingDetails.SetCurrentLine(itemEvent.Row - 1);
                                    cost.ItemCost += itemCosting.CostingDetails.U_ItemCost - cost.ItemCost;
                                    cost.FixedOhSubTotal += itemCosting.CostingDetails.U_FixOHSubTotal - cost.FixedOhSubTotal;
                                    cost.VariableOhSubTotal += itemCosting.CostingDetails.U_VarOHSubTotal - cost.VariableOhSubTotal;
                                }
                            }
                        }
                        // Writes the line, its cells' values and the rebuilt rolled cost rows back
                        // to the form in one step.
                        itemCosting.LoadToForm(form);

                    }
                }
                catch (Exception exce)
                {
                    // Errors are registered and the remaining combo blocks still run.
                    ExceptionHandler.RegisterError(exce.Message, true, exce);
                }
                finally
                {
                    form.Freeze(false);
                }
                try
                {
                    // Coproduct type changes affect columns 8, 9 and 10 only. There is no
                    // Recalculate and no rolled cost step, and AC and AN behave the same: column 9
                    // is editable, columns 8 and 10 are locked, and the cost stays 0.
                    if (itemEvent.ItemUID == "CoprodMtx" && itemEvent.ColUID == "typeCol")
                    {
                        form.Freeze(true);
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        itemCosting.Coproducts.SetCurrentLine(itemEvent.Row - 1);
                        itemCosting.Coproducts.U_PriceList = string.Empty;
                        itemCosting.Coproducts.U_ItemCost = 0;
                        DisposableMatrix matrix = form.Items.Item("CoprodMtx").Specific as DisposableMatrix;
                        switch (itemCosting.Coproducts.U_Type)
                        {
                            case "AC":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 8, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, false);
                                break;
                            case "AN":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 8, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, false);
                                break;
                            case "PL":
                            case "PN":
                                // Unlike the cost details branch, the price is looked up for the
                                // coproduct line's own item code. The cell settings are the same
                                // whether or not a price list was found.
                                List<PriceList> priceList = ItemCostingTools.GetPriceList();
                                if (priceList.Count > 0)
                                {
                                    itemCosting.Coproducts.U_PriceList = priceList[0].Id.ToString();
                                    itemCosting.Coproducts.U_ItemCost = ItemCostingTools.GetPrice(itemCosting.Coproducts.U_ItemCode, itemCosting.Coproducts.U_PriceList);
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 8, true);
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, false);
                                    break;
                                }
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 8, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, false);
                                break;
                            // Manual types unlock only column 10.
                            case "ML":
                            case "MN":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 8, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, true);
                                break;
                            default:
                                break;
                        }
                        // Writes the reset price list and the new cost back to the form.
                        itemCosting.LoadToForm(form);
                    }
                }
                catch (Exception exce)
                {
                    ExceptionHandler.RegisterError(exce.Message, true, exce);
                }
                finally
                {
                    form.Freeze(false);
                }
                try
                {
                    // Scrap follows the coproduct pattern shifted one column to the right (9, 10,
                    // 11). Its price also comes from the scrap line's own item code, and it is not
                    // recalculated.
                    if (itemEvent.ItemUID == "ScrapMtx" && itemEvent.ColUID == "typeCol")
                    {
                        form.Freeze(true);
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        itemCosting.Scrap.SetCurrentLine(itemEvent.Row - 1);
                        itemCosting.Scrap.U_PriceList = string.Empty;
                        itemCosting.Scrap.U_ItemCost = 0;
                        DisposableMatrix matrix = form.Items.Item("ScrapMtx").Specific as DisposableMatrix;
                        switch (itemCosting.Scrap.U_Type)
                        {
                            case "AC":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 11, false);
                                break;
                            case "AN":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 11, false);
                                break;
                            case "PL":
                            case "PN":
                                List<PriceList> priceList = ItemCostingTools.GetPriceList();
                                if (priceList.Count > 0)
                                {
                                    // The first price list is the default here too. With none
                                    // found, the list stays empty and the cost stays 0.
                                    itemCosting.Scrap.U_PriceList = priceList[0].Id.ToString();
                                    itemCosting.Scrap.U_ItemCost = ItemCostingTools.GetPrice(itemCosting.Scrap.U_ItemCode, itemCosting.Scrap.U_PriceList);
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, true);
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 11, false);
                                    break;
                                }
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 11, false);
                                break;
                            case "ML":
                            case "MN":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 11, true);
                                break;
                            default:
                                break;
                        }
                        itemCosting.LoadToForm(form);
                    }
                }
                catch (Exception exce)
                {
                    ExceptionHandler.RegisterError(exce.Message, true, exce);
                }
                finally
                {
                    form.Freeze(false);
                }
                try
                {
                    // Picking a price list on a cost details line prices the header item from the
                    // chosen list and then recalculates the line.
                    if (itemEvent.ItemUID == "CstDtsMtx" && itemEvent.ColUID == "prLstCol")
                    {
                        form.Freeze(true);
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        itemCosting.CostingDetails.SetCurrentLine(itemEvent.Row - 1);
                        // The header U_ItemCode is passed, not a line item code, matching the
                        // PL/PN case of the type change.
                        itemCosting.CostingDetails.U_ItemCost = ItemCostingTools.GetPrice(itemCosting.U_ItemCode, itemCosting.CostingDetails.U_PriceList);
                        itemCosting.CostingDetails.Recalculate();
                        itemCosting.LoadToForm(form);
                    }
                }
                catch (Exception exce)
                {
                    ExceptionHandler.RegisterError(exce.Message, true, exce);
                }
                finally
                {
                    form.Freeze(false);
                }
                try
                {
                    // A new price list on a coproduct line reprices that line's own item. No
                    // recalculation follows.
                    if (itemEvent.ItemUID == "CoprodMtx" && itemEvent.ColUID == "prLstCol")
                    {
                        form.Freeze(true);
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        itemCosting.Coproducts.SetCurrentLine(itemEvent.Row - 1);
                        itemCosting.Coproducts.U_ItemCost = ItemCostingTools.GetPrice(itemCosting.Coproducts.U_ItemCode, itemCosting.Coproducts.U_PriceList);
                        itemCosting.LoadToForm(form);
                    }
                }
                catch (Exception exce)
                {
                    ExceptionHandler.RegisterError(exce.Message, true, exce);
                }
                finally
                {
                    form.Freeze(false);
                }
                try
                {
                    // Same as for coproducts, applied to the scrap line's item.
                    if (itemEvent.ItemUID == "ScrapMtx" && itemEvent.ColUID == "prLstCol")
                    {
                        form.Freeze(true);
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                        itemCosting.LoadFromForm(form);
                        itemCosting.Scrap.SetCurrentLine(itemEvent.Row - 1);
                        itemCosting.Scrap.U_ItemCost = ItemCostingTools.GetPrice(itemCosting.Scrap.U_ItemCode, itemCosting.Scrap.U_PriceList);
                        itemCosting.LoadToForm(form);
                    }
                }
                catch (Exception exce)
                {
                    ExceptionHandler.RegisterError(exce.Message, true, exce);
                }
                finally
                {
                    form.Freeze(false);
                }
            }

        }

        /// <summary>
        /// Acts only when the item really changed and is a listed matrix. For cost details, the
        /// edited line is recalculated, and the change in its totals compared with the stored Cost
        /// for its warehouse is added both to that Cost and to every used rolled cost precision row
        /// of the warehouse. The column decides which of material, fixed overhead and variable
        /// overhead take part.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (DisposableForm form = itemEvent.CurrentDisposableForm)
            {
                if (itemEvent.ItemChanged)
                {
                    if (this.validatingControls.Contains(itemEvent.ItemUID))
                    {
                        IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader) as IItemCosting;
                        try
                        {
                            form.Freeze(true);
                            itemCosting.LoadFromForm(form);
                            if (itemEvent.ItemUID == "CstDtsMtx")
                            {
                                itemCosting.CostingDetails.SetCurrentLine(itemEvent.Row - 1);
                                // Recalculated before the subtotals are read, so the differences
                                // below reflect the value just entered.
                                itemCosting.CostingDetails.Recalculate();
                                // An item cost edit can move all three subtotals, so all three
                                // differences are carried over.
                                if (itemEvent.ColUID == "itmCstCol")
                                {
                                    if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                                    {
                                        Cost cost = ItemCostingForm.CostHolder[FormUID].Where(x => x.Warehouse == itemCosting.CostingDetails.U_WhsCode).FirstOrDefault();
                                        if (cost != null)
                                        {
                                            // Example: stored 10 / 2 / 1 and after the edit the
                                            // line shows 12 / 2 / 1.5 → differences 2, 0 and 0.5.
                                            // The stored Cost becomes 12 / 2 / 1.5, and each
                                            // matching precision row gets material +2, variable
                                            // overhead +0.5 and total +2.5, in both the ATL and
                                            // the TC fields.
                                            double mDiff = itemCosting.CostingDetails.U_ItemCost - cost.ItemCost;
                                            double fDiff = itemCosting.CostingDetails.U_FixOHSubTotal - cost.FixedOhSubTotal;
                                            double vDiff = itemCosting.CostingDetails.U_VarOHSubTotal - cost.VariableOhSubTotal;

                                            // After this the stored values equal the line's, so
                                            // validating again without a change gives zero
                                            // differences instead of adding the same amount twice.
                                            cost.ItemCost += mDiff;
                                            cost.FixedOhSubTotal += fDiff;
                                            cost.VariableOhSubTotal += vDiff;

                                            // Convert.ToDecimal throws OverflowException for NaN
                                            // or values outside the decimal range, and the catch
                                            // below reports it.
                                            decimal mDiffD = Convert.ToDecimal(mDiff);
                                            decimal fDiffD = Convert.ToDecimal(fDiff);
                                            decimal vDiffD = Convert.ToDecimal(vDiff);

                                            // Only rows flagged DS_IsUsed for the line's warehouse
                                            // are adjusted. Each total receives all three
                                            // differences, added one at a time.
                                            foreach (IItemCostingRolledCostPrecision precision in itemCosting.RolledCostPrecision.Where(d => d.DS_IsUsed && d.U_WhsCode == itemCosting.CostingDetails.U_WhsCode))
                                            {
                                                precision.ATLMaterial = precision.ATLMaterial + mDiffD;
                                                precision.ATLFixOH = precision.ATLFixOH + fDiffD;
                                                precision.ATLVarOH = precision.ATLVarOH + vDiffD;

                                                precision.ATLTotal = precision.ATLTotal + mDiffD;
                                                precision.ATLTotal = precision.ATLTotal + fDiffD;
                                                precision.ATLTotal = precision.ATLTotal + vDiffD;

                                                precision.TCMaterial = precision.TCMaterial + mDiffD;
                                                precision.TCFixOH = precision.TCFixOH + fDiffD;
                                                precision.TCVarOH = precision.TCVarOH + vDiffD;

                                                precision.TCTotal = precision.TCTotal + mDiffD;
                                                precision.TCTotal = precision.TCTotal + fDiffD;
                                                precision.TCTotal = precision.TCTotal + vDiffD;
                                            }


                                        }
                                    }
                                }
                                else if (itemEvent.ColUID == "fixOhCol" || itemEvent.ColUID == "fixOhPCol" || itemEvent.ColUID == "fixOhOCol")
                                {
                                    if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                                    {
                                        Cost cost = ItemCostingForm.CostHolder[FormUID].Where(x => x.Warehouse == itemCosting.CostingDetails.U_WhsCode).FirstOrDefault();
                                        if (cost != null)
                                        {
                                            double fDiff = itemCosting.CostingDetails.U_FixOHSubTotal - cost.FixedOhSubTotal;
                                            cost.FixedOhSubTotal += fDiff;
                                            decimal fDiffD = Convert.ToDecimal(fDiff);
                                            foreach (IItemCostingRolledCostPrecision precision in itemCosting.RolledCostPrecision.Where(d => d.DS_IsUsed && d.U_WhsCode == itemCosting.CostingDetails.U_WhsCode))
                                            {

                                                precision.ATLFixOH = precision.ATLFixOH + fDiffD;
                                                precision.ATLTotal = precision.ATLTotal + fDiffD;

                                                precision.TCFixOH = precision.TCFixOH + fDiffD;
                                                precision.TCTotal = precision.TCTotal + fDiffD;
                                            }


                                        }
                                    }
                                }
                                else if (itemEvent.ColUID == "varOhCol" || itemEvent.ColUID == "varOhPCol" || itemEvent.ColUID == "varOhOCol")
                                {
                                    if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                                    {
                                        Cost cost = ItemCostingForm.CostHolder[FormUID].Where(x => x.Warehouse == itemCosting.CostingDetails.U_WhsCode).FirstOrDefault();
                                        if (cost != null)
                                        {
                                            double vDiff = itemCosting.CostingDetails.U_VarOHSubTotal - cost.VariableOhSubTotal;
                                            cost.VariableOhSubTotal += vDiff;
                                            decimal vDiffD = Convert.ToDecimal(vDiff);
                                            foreach (IItemCostingRolledCostPrecision precision in itemCosting.RolledCostPrecision.Where(d => d.DS_IsUsed && d.U_WhsCode == itemCosting.CostingDetails.U_WhsCode))
                                            {
                                                precision.ATLVarOH = precision.ATLVarOH + vDiffD;
                                                precision.ATLTotal = precision.ATLTotal + vDiffD;

                                                precision.TCVarOH = precision.TCVarOH + vDiffD;
                                                precision.TCTotal = precision.TCTotal + vDiffD;
                                            }
                                        }
                                    }
                                }
                            }
                            // Runs for every listed matrix, and also when no stored Cost was
                            // found, so the recalculated line still reaches the form.
                            itemCosting.LoadToForm(form);
                        }
                        catch (Exception exce)
                        {
                            // Both the status bar message and the registered error carry the
                            // exception text. The finally unfreezes the form.
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exce.Message);
                            ExceptionHandler.RegisterError(exce.Message, true, exce);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Form load and resize need no work from this handler.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// On every form status change the three item text fields are cleared and the batch size is
        /// set to "0". Any error, such as a missing data source, is swallowed.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                using (DisposableForm form = menuEvent.CurrentDisposableForm)
                {
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCBtSize").ValueEx = "0";
                }
            }
            catch 
            { }
        }

        /// <summary>
        /// A link press on rtgCol in the rolled cost matrix opens the bill of materials form by
        /// table code. Independently, when item costs are not managed per warehouse, the warehouse
        /// link in all four matrices is cancelled.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RldCPrMtx")
            {
                using (CylaLia.Core.UI.Disposable.Form.DisposableForm form = itemEvent.CurrentDisposableForm)
                {
                    if (itemEvent.ColUID == "rtgCol")
                    {
                        try
                        {
                            IItemCosting itemCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductCostingHeader);
                            itemCosting.LoadFromForm(form);
                            if (!string.IsNullOrEmpty(itemCosting.DS_BomTableCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_81", itemCosting.DS_BomTableCode, ObjectTypes.BillOfMaterials, false);
                            }
                            // Cancelled after the open attempt, also when the BOM table code is
                            // empty, so the default link never runs for this column once the
                            // document has loaded.
                            base.SetBubbleEvent(false);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                    }
                }
            }
            // Evaluated for every link press, including ones handled above; it only looks at the
            // whsCol column.
            if (!CostingTools.GetIsItemCostManagedPerWarehouse())
            {
                if (itemEvent.ItemUID == "CstDtsMtx" && itemEvent.ColUID == "whsCol")
                {
                    base.SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID == "CoprodMtx" && itemEvent.ColUID == "whsCol")
                {
                    base.SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID == "ScrapMtx" && itemEvent.ColUID == "whsCol")
                {
                    base.SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID == "RldCPrMtx" && itemEvent.ColUID == "whsCol")
                {
                    base.SetBubbleEvent(false);
                }
            }

        }

        /// <summary>
        /// Drops the per-form Cost values once the form closes, so a FormUID reused by a later form
        /// starts with no stored values.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
            {
                ItemCostingForm.CostHolder.Remove(FormUID);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_ItmCst reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is exact and case-sensitive.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItmCst");
        }
        /// <summary>
        /// Throws for an empty item code. Otherwise it returns the item's non-drop-ship warehouses,
        /// and any failure is rethrown with the same message and the original exception as the
        /// inner one.
        /// </summary>
        private List<string> GetWarehouses(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                throw new Exception("Invalid item code.");
            }
            try
            {
                return ItemUtils.GetItemNonDropShipWarehouses(string.Empty, itemCode);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
        /// <summary>
        /// Returns an empty string for missing input and for any exception, so callers only need an
        /// empty check.
        /// </summary>
        private string GetBillOfMaterialsCode(string itemCode, string revCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
            {
                return "";
            }
            try
            {
                return ItemUtils.Technology.GetBomCode(string.Empty, itemCode, revCode);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Maps each tab to its matrix and pane: CstDtsTab → CstDtsMtx on pane 1, CoprodTab →
        /// CoprodMtx on pane 2, ScrapTab → ScrapMtx on pane 3, RolCstTab → RldCPrMtx on pane 4.
        /// Other presses only reach the unfreeze in the finally. Errors are registered rather than
        /// thrown.
        /// </summary>
        private void HandleFolder(PItemEvent itemEvent)
        {
            try
            {
                using (DisposableForm form = itemEvent.CurrentDisposableForm)
                {
                    if (form.TypeEx == "DORBEFEN_ItmCst")
                    {
                        try
                        {
                            if (itemEvent.ItemUID == "CstDtsTab")
                            {
                                form.Freeze(true);
                                // Form settings are pointed at the matrix on the pane being shown,
                                // so they always refer to the visible matrix.
                                form.Settings.Enabled = true;
                                form.Settings.MatrixUID = "CstDtsMtx";
                                form.PaneLevel = 1;
                            }
                            else if (itemEvent.ItemUID == "CoprodTab")
                            {
                                form.Freeze(true);
                                form.Settings.Enabled = true;
                                form.Settings.MatrixUID = "CoprodMtx";
                                form.PaneLevel = 2;
                            }
                            else if (itemEvent.ItemUID == "ScrapTab")
                            {
                                form.Freeze(true);
                                form.Settings.Enabled = true;
                                form.Settings.MatrixUID = "ScrapMtx";
                                form.PaneLevel = 3;
                            }
                            else if (itemEvent.ItemUID == "RolCstTab")
                            {
                                form.Freeze(true);
                                form.Settings.Enabled = true;
                                form.Settings.MatrixUID = "RldCPrMtx";
                                form.PaneLevel = 4;
                            }
                        }
                        finally
                        {
                            // Runs for every press on this form type, so the form is unfrozen even
                            // when no tab matched.
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
