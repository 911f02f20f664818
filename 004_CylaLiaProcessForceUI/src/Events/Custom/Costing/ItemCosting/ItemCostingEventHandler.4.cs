/*
 * Handles the UI events of the item costing form: header link buttons, the update-costing button,
 * combo and validation changes in the four detail matrices, tab switching, and link and status
 * events. Almost every handler works the same way. It builds an item costing document from the
 * factory, copies the current form values into it with LoadFromForm, changes it, and writes it
 * back with LoadToForm, with the form frozen while it works. Two pieces of state are shared
 * between handlers. ItemCostingForm.CostHolder keeps per-form, per-warehouse cost snapshots;
 * OnValidateAfter applies changes against them and OnFormCloseAfter removes them. The "Load" user
 * data source counts matrix loads that are still to be suppressed.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Disposable.Controls;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Helpers.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Tools.Definitions.DIInteractionDefinition;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against to pick up
    /// this form's events.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmCst")]
    internal class ItemCostingEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Fills validatingControls, the list OnValidateAfter checks, so that only edits inside
        /// these four matrices cause a reload and recalculation of the document.
        /// </summary>
        public ItemCostingEventHandler() : base()
        {
            validatingControls = new List<string>();
            validatingControls.Add("CstDtsMtx");
            validatingControls.Add("CoprodMtx");
            validatingControls.Add("ScrapMtx");
            validatingControls.Add("RldCPrMtx");
            
        }

        /// <summary>
        /// Each link button branch rebuilds the document from the form's current values, rather
        /// than from saved data, before opening a related form. SetBubbleEvent(false) cancels the
        /// platform's default link action.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            using (var form = itemEvent.CurrentDisposableForm)
            {
                #region Document Header Link Pressed Events
                // Bubbling is cancelled before the item code is checked. The default link action
                // is therefore suppressed even when the item code is empty or the item lookup
                // finds nothing, and in that case no form opens.
                if (itemEvent.ItemUID == "RevCodLnk") { 
                    try
                    {
                        IItemCosting itemCostingIUD = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (itemCostingIUD as UIUDOBean).LoadFromForm(form);
                        SetBubbleEvent(false);

                        if (!string.IsNullOrEmpty(itemCostingIUD.U_ItemCode))
                        {
                            IItemDetails item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItem);

                            item.GetByItemCode(itemCostingIUD.U_ItemCode);
                            // GetByItemCode leaves Code empty when nothing matches, so only a
                            // found item opens the item master data form.
                            if (!string.IsNullOrEmpty(item.Code))
                            {
                                //OpenForm
                                FormOpener.OpenMasterDataForm("DORBEFEN_1", item.Code, ObjectTypes.otObjectItem, false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // If LoadFromForm throws, the exception lands here before
                        // SetBubbleEvent(false) has run, so the default link action still goes
                        // ahead.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                
                // Opens the cost category table form keyed by DS_CostCategoryTableCode. As with
                // the revision link, bubbling is cancelled even when that code is empty.
                if (itemEvent.ItemUID == "CstCatLnk")
                {
                    try
                    {
                        IItemCosting itemCostingUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (itemCostingUDO as UIUDOBean).LoadFromForm(form);
                        SetBubbleEvent(false);
                        if (!string.IsNullOrEmpty(itemCostingUDO.DS_CostCategoryTableCode))
                        {
                            //OpenForm
                            FormOpener.OpenMasterDataForm("DORBEFEN_CCCT", itemCostingUDO.DS_CostCategoryTableCode, ObjectTypes.otObjectItemCostCategory, false);
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                // Unlike the other header links, bubbling is cancelled only after a bill of
                // materials code was found and the BOM form was opened. With no item, no revision,
                // or no BOM found, the platform's default link behaviour runs.
                if (itemEvent.ItemUID == "ItmCodLnk")
                {
                    try
                    {
                        IItemCosting itemCostingUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (itemCostingUDO as UIUDOBean).LoadFromForm(form);
                        if (!string.IsNullOrEmpty(itemCostingUDO.U_ItemCode) && !string.IsNullOrEmpty(itemCostingUDO.U_RevCode))
                        {
                            // GetBillOfMaterialsCode returns "" on any lookup failure, so an
                            // exception there counts as "no BOM" rather than reaching the catch
                            // below.
                            if (!string.IsNullOrEmpty(GetBillOfMaterialsCode(itemCostingUDO.U_ItemCode, itemCostingUDO.U_RevCode)))
                            { 
                            //OpenForm
                            FormOpener.OpenBillOfMaterials(itemCostingUDO.U_ItemCode, itemCostingUDO.U_RevCode);
                            SetBubbleEvent(false); 
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
                #endregion

                #region Default Routing Link Pressed
                // All four values must be present before anything opens. The routing master data
                // form is then opened with DS_BomTableCode as its key.
                if (itemEvent.ItemUID == "DRtgCodLnk")
                {
                    try
                    {
                        IItemCosting itemCostingIUD = UdoFactoryClass.CreateDocument("", ObjectTypes.otObjectItemCosting);
                        (itemCostingIUD as UIUDOBean).LoadFromForm(form);
                        SetBubbleEvent(false);

                        if (!string.IsNullOrEmpty(itemCostingIUD.U_ItemCode) && !string.IsNullOrEmpty(itemCostingIUD.U_RevCode) && !string.IsNullOrEmpty(itemCostingIUD.DS_BomTableCode) && !string.IsNullOrEmpty(itemCostingIUD.DS_DefaultRoutingCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_81", itemCostingIUD.DS_BomTableCode, ObjectTypes.otObjectRouting, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                } 
                #endregion
            }

        }


        /// <summary>
        /// The "Load" user data source works as a countdown. While it is above zero, each matrix
        /// load is cancelled and the value goes down by one. For example, with a value of 2 the
        /// next two loads are suppressed (2→1, 1→0) and the third one proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            using (var form = itemEvent.CurrentDisposableForm)
            {
            try
            {
                // An empty, non-numeric or missing "Load" value makes this throw. The empty catch
                // below swallows that, and the load proceeds as normal.
                var currentValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").ValueEx);
                if(currentValue > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").ValueEx = (currentValue - 1).ToString();
                }
            }
            catch
            {

            }
           
            }

        }

        /// <summary>
        /// HandleFolder runs first for every pressed item, so tab clicks switch panes before the
        /// button check. Items that are neither tabs nor UpdCstBtn fall through both with no
        /// effect.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            HandleFolder(itemEvent);
            using (var form = itemEvent.CurrentDisposableForm)
            {
                #region Document Header Button Pressed
                if (itemEvent.ItemUID == "UpdCstBtn")
                {
                    IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (udo as UIUDOBean).LoadFromForm(form);

                        // This combination leaves the costing untouched. The return comes before
                        // Freeze(true), so there is nothing to unfreeze.
                        if (udo.DS_ItemValuationMethod == "S" && udo.U_CostCategoryCode == "000")
                            return;
                        try
                        {
                            form.Freeze(true);
                            // Placeholder only; it is always replaced by the result of Refresh2 or
                            // Refresh before res.Success is read.
                            var res = new CylaLia.Core.Exceptions.Result();

                            // With dynamic costing on, Refresh2 is used, but only after a probe
                            // shows the data layer is initialized and a connection can be opened.
                            // Any failure in the probe shows the configuration messages and
                            // returns. The outer finally still unfreezes the form.
                            if(DynamicCostingDataManager.IsDynamicCostingEnabled())
                            {
                                try
                                {
                                    if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != CylaLia.Core.DI.Database.DataLayerState.Initialized)
                                    {
                                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                        StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                        return;
                                    }

                                    // The connection is only a probe. It is closed and disposed in
                                    // the finally whether or not it was usable, so no connection
                                    // is held during Refresh2.
                                    var connection = CylaLia.Core.DI.Database.DataLayer.GetConnection();
                                    try
                                    {
                                        if (connection == null)
                                        {
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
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
                                catch
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                    return;
                                }
                                // Reached only when the probe succeeded. A throw from Refresh2
                                // itself is handled by the outer catch, not the probe's catch.
                                res = udo.Refresh2();
                            }
                            else 
                             res = udo.Refresh();

                            // On failure the form is not reloaded, so the user keeps the values
                            // they had before pressing the button. Only on success are the
                            // refreshed document values written back.
                            if (!res.Success)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCosting_UpdateCostingFailure");
                                res.Register(Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_UpdateCostingFailure"));
                            }
                            else
                            {
                                (udo as UIUDOBean).LoadToForm(form);
                                // Set after LoadToForm, so the refreshed values are treated as
                                // edits of the existing record.
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Unexpected errors are shown in the status bar and also registered;
                            // the finally below always releases the freeze.
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, true, ex);

                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                } 
                #endregion
            }

        }


        /// <summary>
        /// Six independent try blocks each test one matrix and column pair. The pairs are distinct,
        /// so at most one does work per event, but every block's finally calls Freeze(false).
        /// Matrix rows are 1-based and the document's line collections are 0-based, hence Row - 1
        /// (row 3 → line index 2).
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            using (var form = itemEvent.CurrentDisposableForm)
            {
                try
                {
                    // When the type changes on a costing detail line, its price list and cost are
                    // cleared first. The new type then decides where the cost comes from, which of
                    // column positions 5, 6 and 7 are editable, and whether the line is
                    // recalculated.
                    if (itemEvent.ItemUID == "CstDtsMtx" && itemEvent.ColUID == "typeCol")
                    {
                        string whsCode = "";
                        form.Freeze(true);
                        IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (udo as UIUDOBean).LoadFromForm(form);
                        udo.CostingDetails.SetCurrentLine(itemEvent.Row - 1);
                        udo.CostingDetails.U_PriceList = string.Empty;
                        udo.CostingDetails.U_ItemCost = 0;
                        // The warehouse is read after SetCurrentLine so it belongs to the edited
                        // line; it is used below to refresh that warehouse's rolled costs.
                        whsCode = udo.CostingDetails.U_WhsCode;
                        DisposableMatrix matrix = form.Items.Item("CstDtsMtx").Specific as DisposableMatrix;
                        switch (udo.CostingDetails.U_Type)
                        {
                            case @"AC":
                            case @"AN":
                                // A cost is fetched only for valuation methods "F", "A" or "B"
                                // with a category other than "000". In every other case the cost
                                // stays at the 0 set above.
                                if (udo.DS_ItemValuationMethod == "F" || udo.DS_ItemValuationMethod == "A" || udo.DS_ItemValuationMethod == "B")
                                {
                                    if (udo.U_CostCategoryCode != "000")
                                    {
                                        // When item cost is kept per warehouse, the line's
                                        // warehouse is passed; otherwise an empty warehouse asks
                                        // for the item-level price.
                                        if (CostingTools.GetIsItemCostManagedPerWarehouse())
                                            udo.CostingDetails.U_ItemCost = CostingTools.GetCostingPrice("", udo.U_ItemCode, udo.CostingDetails.U_WhsCode);
                                        else
                                            udo.CostingDetails.U_ItemCost = CostingTools.GetCostingPrice("", udo.U_ItemCode, "");
                                    }
                                }
                                // For these types position 5 is always locked. Positions 6 and 7
                                // depend on valuation method, BOM flag and cost category.
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 5, false);
                                if (udo.DS_ItemValuationMethod == "S" && udo.DS_IsBom)
                                {
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, false);
                                    // Trace for "S" with a BOM: with category "000" and the item
                                    // on stock, "000" != "000" is false and !true is false, so
                                    // position 7 is locked. With the item not on stock it becomes
                                    // editable, and any other category makes it editable.
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, udo.U_CostCategoryCode != "000" || !udo.CostingDetails.DS_IsItemOnStock);
                                }
                                else
                                {
                                    // A BOM item under "F", "A" or "B" with category "000" gets
                                    // the opposite of the branch below: position 6 editable and 7
                                    // locked.
                                    if ((udo.DS_ItemValuationMethod == "F" || udo.DS_ItemValuationMethod == "A" || udo.DS_ItemValuationMethod == "B")
                                        && udo.U_CostCategoryCode == "000" && udo.DS_IsBom)
                                    {
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, true);
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, false);
                                    }
                                    else
                                    { 
                                        // All remaining cases, such as non-BOM items or other
                                        // valuation methods, unlock position 6 only when the
                                        // category is not "000".
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, udo.U_CostCategoryCode == "000" ? false : true);
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, false);
                                    }
                                }
                                    
                                
                                // U_WhenZero is reset for this type and for "ML"/"MN", but not for
                                // "PL"/"PN".
                                udo.CostingDetails.U_WhenZero = 0;
                                udo.CostingDetails.Recalculate();
                                break;
                            case @"PL":
                            case @"PN":
                                // The first price list returned is used. With no price lists the
                                // price list stays empty and the cost stays 0, yet position 5 is
                                // still unlocked so one can be picked.
                                var prl = ItemCostingTools.GetPriceList();
                                if (prl.Count > 0)
                                {
                                    udo.CostingDetails.U_PriceList = prl[0].Id.ToString();
                                    udo.CostingDetails.U_ItemCost = ItemCostingTools.GetPrice(udo.U_ItemCode, udo.CostingDetails.U_PriceList);
                                }
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 5, true);
                                // Position 6 stays locked only for a non-"S" valuation, non-BOM
                                // item with category "000"; every other combination unlocks it.
                                if (udo.DS_ItemValuationMethod != "S")
                                {
                                    if (!udo.DS_IsBom)
                                    {
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, udo.U_CostCategoryCode == "000" ? false : true);
                                    }
                                    else
                                    {
                                        matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, true);
                                    }
                                }
                                else
                                    matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, false);
                                
                                udo.CostingDetails.Recalculate();
                                break;
                            // For these types only position 7 is editable; the cost cleared above
                            // is not fetched again.
                            case @"ML":
                            case @"MN":
                                udo.CostingDetails.U_WhenZero = 0;
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 5, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 6, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 7, true);
                                udo.CostingDetails.Recalculate();
                                break;
                        } 

                        // Runs after every type change on a line that has a warehouse, whatever
                        // the type. Rolled cost rows for that warehouse are neutralized and then
                        // recalculated for that warehouse only; lines without a warehouse skip
                        // this.
                        if(!string.IsNullOrEmpty(whsCode))
                        {
                            foreach (IItemCostingRolledCostPrecision rollUpTab in udo.RolledCostPrecision)
                            {
                                if (rollUpTab.U_WhsCode == whsCode)
                                    rollUpTab.Neutralize();
                            }
                            udo.RecalculateRolledCostsForWarehouse(whsCode);
                        }

                        (udo as UIUDOBean).LoadToForm(form); 
                        

                    }

                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }

                // Co-product lines use column positions 8–10. "AC" and "AN" get identical
                // settings. Unlike costing details, the line is not recalculated and no rolled
                // costs are refreshed.
                try
                {
                    if (itemEvent.ItemUID == "CoprodMtx" && itemEvent.ColUID == "typeCol")
                    {
                        form.Freeze(true);
                        IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (udo as UIUDOBean).LoadFromForm(form);
                        udo.Coproducts.SetCurrentLine(itemEvent.Row - 1);
                        udo.Coproducts.U_PriceList = string.Empty;
                        udo.Coproducts.U_ItemCost = 0;

                        DisposableMatrix matrix = form.Items.Item("CoprodMtx").Specific as DisposableMatrix;
                        switch (udo.Coproducts.U_Type)
                        {
                            case @"AC":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 8, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, false);
                                break;
                            case @"AN":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 8, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, false);
                                break;
                            case @"PL":
                            case @"PN":
                                var prl = ItemCostingTools.GetPriceList();
                                if (prl.Count > 0)
                                {
                                    udo.Coproducts.U_PriceList = prl[0].Id.ToString();
                                    // The price is looked up for the co-product line's own item
                                    // code, not the header item.
                                    udo.Coproducts.U_ItemCost = ItemCostingTools.GetPrice(udo.Coproducts.U_ItemCode, udo.Coproducts.U_PriceList);

                                }
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 8, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, false);
                                break;
                            // As in the other matrices, the cost cleared above stays 0 for these
                            // types.
                            case @"ML":
                            case @"MN":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 8, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, true);
                                break;
                        }
                        
                        
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }

                // Scrap lines follow the co-product pattern with positions shifted by one to 9–11,
                // and also skip recalculation.
                try
                {
                    if (itemEvent.ItemUID == "ScrapMtx" && itemEvent.ColUID == "typeCol")
                    {
                        form.Freeze(true);
                        IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (udo as UIUDOBean).LoadFromForm(form);
                        udo.Scrap.SetCurrentLine(itemEvent.Row - 1);
                        udo.Scrap.U_PriceList = string.Empty;
                        udo.Scrap.U_ItemCost = 0;

                        DisposableMatrix matrix = form.Items.Item("ScrapMtx").Specific as DisposableMatrix;
                        switch (udo.Scrap.U_Type)
                        {
                            case @"AC":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 11, false);
                                break;
                            case @"AN":
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 11, false);
                                break;
                            case @"PL":
                            case @"PN":
                                var prl = ItemCostingTools.GetPriceList();
                                if (prl.Count > 0)
                                {
                                    udo.Scrap.U_PriceList = prl[0].Id.ToString();
                                    // Scrap prices come from the scrap line's own item code.
                                    udo.Scrap.U_ItemCost = ItemCostingTools.GetPrice(udo.Scrap.U_ItemCode, udo.Scrap.U_PriceList);

                                }
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, true);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 11, false);
                                break;
                            case @"ML":
                            case @"MN":
                                
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 9, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 10, false);
                                matrix.CommonSetting.SetCellEditable(itemEvent.Row, 11, true);
                                break;
                        }
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
                try
                {
                    // Picking a different price list on a costing detail line re-prices it from
                    // that list using the header item code, then recalculates the line so its
                    // derived values follow the new cost.
                    if (itemEvent.ItemUID == "CstDtsMtx" && itemEvent.ColUID == "prLstCol")
                    {
                        form.Freeze(true);
                        IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (udo as UIUDOBean).LoadFromForm(form);
                        udo.CostingDetails.SetCurrentLine(itemEvent.Row - 1);
                        udo.CostingDetails.U_ItemCost = ItemCostingTools.GetPrice(udo.U_ItemCode, udo.CostingDetails.U_PriceList);
                        udo.CostingDetails.Recalculate();
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
                try
                {
                    // Co-product re-pricing uses the line's item code and, unlike costing details,
                    // does not recalculate the line.
                    if (itemEvent.ItemUID == "CoprodMtx" && itemEvent.ColUID == "prLstCol")
                    {
                        form.Freeze(true);
                        IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (udo as UIUDOBean).LoadFromForm(form);
                        udo.Coproducts.SetCurrentLine(itemEvent.Row - 1);
                        udo.Coproducts.U_ItemCost = ItemCostingTools.GetPrice(udo.Coproducts.U_ItemCode, udo.Coproducts.U_PriceList);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
                try
                {
                    // Scrap re-pricing mirrors the co-product case: line item code, no
                    // recalculation.
                    if (itemEvent.ItemUID == "ScrapMtx" && itemEvent.ColUID == "prLstCol")
                    {
                        form.Freeze(true);
                        IItemCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                        (udo as UIUDOBean).LoadFromForm(form);
                        udo.Scrap.SetCurrentLine(itemEvent.Row - 1);
                        udo.Scrap.U_ItemCost = ItemCostingTools.GetPrice(udo.Scrap.U_ItemCode, udo.Scrap.U_PriceList);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            } 

        }


        /// <summary>
        /// Acts only when a value actually changed inside one of the four matrices in
        /// validatingControls. For the co-product, scrap and rolled cost matrices the document is
        /// reloaded and written back unchanged. For costing details the edited line is
        /// recalculated, and the change is passed on to the rolled cost rows.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
           using (var form = itemEvent.CurrentDisposableForm)
            {
                if (itemEvent.ItemChanged==true && validatingControls.Contains(itemEvent.ItemUID))
                {
                    var itemCostingIUD = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting) as IItemCosting;
                    try
                    {
                        form.Freeze(true);
                        (itemCostingIUD as UIUDOBean).LoadFromForm(form);
                        
                        if (itemEvent.ItemUID == "CstDtsMtx")
                        {
                            // Recalculate runs before the subtotals are read below, so the deltas
                            // are worked out from the recalculated values.
                            itemCostingIUD.CostingDetails.SetCurrentLine(itemEvent.Row - 1);
                            itemCostingIUD.CostingDetails.Recalculate();

                            if (itemEvent.ColUID == "itmCstCol")
                            {
                                // CostHolder holds cost snapshots per form UID. With no entry for
                                // this form, or none for the line's warehouse, nothing is passed
                                // on to the rolled cost rows.
                                if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                                {
                                    // Only the first snapshot for the warehouse is used if several
                                    // share it.
                                    var cos = ItemCostingForm.CostHolder[FormUID].Where(x => x.Warehouse == itemCostingIUD.CostingDetails.U_WhsCode).FirstOrDefault();

                                    if (cos != null)
                                    {
                                        // Each delta is the new line value minus the snapshot. The
                                        // snapshot is then raised by the same delta, so a later
                                        // edit passes on only the further change. Example:
                                        // snapshot cost 10, new cost 12 gives di = 2 and the
                                        // snapshot becomes 12. Editing to 15 afterwards gives di =
                                        // 3.
                                        double di = itemCostingIUD.CostingDetails.U_ItemCost - cos.ItemCost;
                                        double df = itemCostingIUD.CostingDetails.U_FixOHSubTotal - cos.FixedOhSubTotal;
                                        double dv = itemCostingIUD.CostingDetails.U_VarOHSubTotal - cos.VariableOhSubTotal;
                                        cos.ItemCost += di;
                                        cos.FixedOhSubTotal += df;
                                        cos.VariableOhSubTotal += dv;
                                        // The deltas are doubles and the rolled cost fields are
                                        // decimals. Convert.ToDecimal throws OverflowException on
                                        // NaN, infinity or out-of-range values, which the catch
                                        // below reports.
                                        decimal ci = Convert.ToDecimal(di);
                                        decimal cf = Convert.ToDecimal(df);
                                        decimal cv = Convert.ToDecimal(dv);
                                        // Only rows marked as used and belonging to the same
                                        // warehouse get the deltas. Material, fixed and variable
                                        // overhead each go to both the ATL and TC sets, and all
                                        // three are added to both totals. With di = 2, df = 0.5
                                        // and dv = 0, each total rises by 2.5.
                                        foreach (var row in itemCostingIUD.RolledCostPrecision.Where(d => d.DS_IsUsed && d.U_WhsCode == itemCostingIUD.CostingDetails.U_WhsCode))
                                        {
                                            row.ATLMaterial = row.ATLMaterial + ci;
                                            row.ATLFixOH = row.ATLFixOH + cf;
                                            row.ATLVarOH = row.ATLVarOH + cv;
                                            row.ATLTotal = row.ATLTotal + ci;
                                            row.ATLTotal = row.ATLTotal + cf;
                                            row.ATLTotal = row.ATLTotal + cv;

                                            row.TCMaterial = row.TCMaterial + ci;
                                            row.TCFixOH = row.TCFixOH + cf;
                                            row.TCVarOH = row.TCVarOH + cv;
                                            row.TCTotal = row.TCTotal + ci;
                                            row.TCTotal = row.TCTotal + cf;
                                            row.TCTotal = row.TCTotal + cv;
                                        }

                                    }

                                }
                            }
                            
                            else if (itemEvent.ColUID == "fixOhCol" || itemEvent.ColUID == "fixOhPCol" || itemEvent.ColUID == "fixOhOCol")
                            {
                                // A fixed-overhead edit passes on only the fixed-overhead subtotal
                                // delta. The item cost and variable-overhead snapshots stay as
                                // they are.
                                if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                                {
                                    var cos = ItemCostingForm.CostHolder[FormUID].Where(x => x.Warehouse == itemCostingIUD.CostingDetails.U_WhsCode).FirstOrDefault();

                                    if (cos != null)
                                    {
                                       
                                        double df = itemCostingIUD.CostingDetails.U_FixOHSubTotal - cos.FixedOhSubTotal;
                                        
                                        cos.FixedOhSubTotal += df;
                                        
                                        decimal cf = Convert.ToDecimal(df);
                                        
                                        foreach (var row in itemCostingIUD.RolledCostPrecision.Where(d=> d.DS_IsUsed && d.U_WhsCode== itemCostingIUD.CostingDetails.U_WhsCode))
                                        {
                                           
                                            row.ATLFixOH = row.ATLFixOH + cf;
                                            row.ATLTotal = row.ATLTotal + cf;
                                            
                                            row.TCFixOH = row.TCFixOH + cf;
                                            row.TCTotal = row.TCTotal + cf;
                                            
                                        }

                                    }

                                }
                            }
                            else if (itemEvent.ColUID == "varOhCol" || itemEvent.ColUID == "varOhPCol" || itemEvent.ColUID == "varOhOCol")
                            {
                                // A variable-overhead edit passes on only the variable-overhead
                                // subtotal delta, to the same used rows of the line's warehouse.
                                if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                                {
                                    var cos = ItemCostingForm.CostHolder[FormUID].Where(x => x.Warehouse == itemCostingIUD.CostingDetails.U_WhsCode).FirstOrDefault();

                                    if (cos != null)
                                    {
                                        
                                        double dv = itemCostingIUD.CostingDetails.U_VarOHSubTotal - cos.VariableOhSubTotal;
                                        
                                        cos.VariableOhSubTotal += dv;
                                       
                                        decimal cv = Convert.ToDecimal(dv);
                                        foreach (var row in itemCostingIUD.RolledCostPrecision.Where(d => d.DS_IsUsed && d.U_WhsCode == itemCostingIUD.CostingDetails.U_WhsCode))
                                        {
                                           
                                            row.ATLVarOH = row.ATLVarOH + cv;
                                            row.ATLTotal = row.ATLTotal + cv;
                                           
                                            row.TCVarOH = row.TCVarOH + cv;
                                            row.TCTotal = row.TCTotal + cv;
                                           
                                        }

                                    }

                                }
                            }
                        }
                        

                        (itemCostingIUD as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // Any failure shows a refresh error with the exception message and is
                        // registered. In that case LoadToForm is skipped, so the form keeps the
                        // user's entry without the recalculated values.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }

        }

        /// <summary>
        /// Load and resize need no handling on this form; these overrides do nothing.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// On a status change three user data sources are cleared and OITCBtSize is reset to "0".
        /// Any failure, such as a missing data source, is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                using (var form = menuEvent.CurrentDisposableForm)
                {
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCBtSize").ValueEx = "0";
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// In the rolled cost matrix the routing column opens the routing form keyed by
        /// DS_BomTableCode and cancels the default link. That happens after the open attempt, even
        /// when the code is empty. The routing branch does not return, so the warehouse check below
        /// still runs, but it cannot match the routing column.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RldCPrMtx")
            {
                using (var form = itemEvent.CurrentDisposableForm)
                {

                    if (itemEvent.ColUID == "rtgCol")//"Routing"
                    {
                        try
                        {
                            IItemCosting itemCostingUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otObjectItemCosting);
                            (itemCostingUDO as UIUDOBean).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(itemCostingUDO.DS_BomTableCode))
                            {
                                //OpenForm
                                FormOpener.OpenMasterDataForm("DORBEFEN_81", itemCostingUDO.DS_BomTableCode, ObjectTypes.otObjectRouting, false);
                            }
                            SetBubbleEvent(false);

                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                    }
                } 
            }
            // When item cost is not kept per warehouse, warehouse links in all four matrices are
            // cancelled, so no warehouse form opens from them. This setting is queried on every
            // matrix link press.
            if (!CostingTools.GetIsItemCostManagedPerWarehouse())
            {
                if (itemEvent.ItemUID == "CstDtsMtx")
                {
                    if (itemEvent.ColUID == "whsCol")
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                }
                if (itemEvent.ItemUID == "CoprodMtx")
                {
                    if (itemEvent.ColUID == "whsCol")
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                }
                if (itemEvent.ItemUID == "ScrapMtx")
                {
                    if (itemEvent.ColUID == "whsCol")
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                }
                if (itemEvent.ItemUID == "RldCPrMtx")
                {
                    if (itemEvent.ColUID == "whsCol")
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the form's cost snapshot so CostHolder does not keep entries for closed forms. A
        /// later form with the same UID therefore starts with no snapshot.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
            {
                ItemCostingForm.CostHolder.Remove(FormUID);
            }
        }
       
        /// <summary>
        /// Dispatch filter: this handler receives only events whose form type matches the item
        /// costing form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItmCst";
        }

        /// <summary>
        /// Returns "" for an empty item or revision code and for any exception from the lookup, so
        /// callers treat "" as "no bill of materials".
        /// </summary>
        private string GetBillOfMaterialsCode(string itemCode, string revCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
                return "";

            try
            {
                return ItemUtils.Technology.GetBomCode("", itemCode, revCode);
            }
            catch
            {
                return "";
            }
        }
      
        /// <summary>
        /// Called from OnItemPressedAfter for every pressed item. A click on one of the four tabs
        /// shows pane levels 1 to 4 and points the form settings at the matrix on that pane; any
        /// other item does nothing.
        /// </summary>
        private void HandleFolder(PItemEvent itemEvent)
        {
            try
            {
                using (var form = itemEvent.CurrentDisposableForm)
                {
                if (form.TypeEx == "DORBEFEN_ItmCst")
                {
                    // The inner catch releases the freeze before rethrowing, so an error while
                    // switching panes cannot leave the form frozen. The outer catch then registers
                    // the error.
                    try
                    {
                    if (itemEvent.ItemUID == "CstDtsTab") //HasDetails 
                    {
                        form.Freeze(true);
                        // Settings.MatrixUID chooses which matrix the form settings apply to, so
                        // it follows the visible pane.
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID ="CstDtsMtx";
                        form.PaneLevel = 1;
                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "CoprodTab") //HasCoProduct
                    {   
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "CoprodMtx";
                        form.PaneLevel = 2;
                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "ScrapTab") //HasScrap
                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "ScrapMtx";
                        form.PaneLevel = 3;
                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "RolCstTab") //HasRolledCostPrecis
                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "RldCPrMtx";
                        form.PaneLevel = 4;
                        form.Freeze(false);

                    }
                    }
                    catch
                    {
                        form.Freeze(false);
                        throw;
                    }
                }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
    }
}
