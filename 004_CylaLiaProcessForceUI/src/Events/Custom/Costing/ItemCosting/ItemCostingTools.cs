/*
 * Helpers for the item costing form (form type "DORBEFEN_ItmCst") that keep its matrices and an
 * item costing document in step. The Initialize*Holder methods rebuild per-form entries in the
 * static ItemCostingForm.CostHolder and ItemCostingForm.TotalCostHolder dictionaries, keyed by
 * form UID. The Update*Types methods rewrite line types on the document itself. The Set*Columns
 * and SetCostingDetailsMatrix methods decide which cells, rows or columns are editable from each
 * line's type, the valuation method, cost category and BOM flag. Several methods move a line
 * collection's current line to read fields, so the cursor position after a call depends on which
 * method ran.
 */
using CylaLia.Core.UI.Disposable.Controls;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    /// <summary>
    /// Static helpers with no state of their own; the only shared state they touch is
    /// ItemCostingForm.CostHolder and ItemCostingForm.TotalCostHolder, whose entries are replaced
    /// per form UID.
    /// </summary>
    class ItemCostingTools
    {
        /// <summary>
        /// Initiallize Warehouse column in Costing Tab additional matrixes
        /// </summary>
        public static void InitializeWarehouseColumn(DisposableForm form)
        {
            try
            {
                // Returns early when item cost is managed per warehouse, so the relabelling below
                // runs only when costs are not kept per warehouse.
                if (API.Documents.Costing.CostingTools.GetIsItemCostManagedPerWarehouse(string.Empty))
                    return;

                // Only forms of type "DORBEFEN_ItmCst" are processed; any other form returns
                // before its matrices are looked up.
                if (form.TypeEx != "DORBEFEN_ItmCst")
                    return;

                // Maps each matrix item ID to the ID of its warehouse column; all four use
                // "whsCol", but the pairing lets each matrix name its own column.
                Dictionary<string, string> matrixes = new Dictionary<string, string>();
                matrixes.Add("CstDtsMtx", "whsCol");
                matrixes.Add("CoprodMtx", "whsCol");
                matrixes.Add("ScrapMtx", "whsCol");
                matrixes.Add("RldCPrMtx", "whsCol");

                DisposableItems items = form.Items;

                foreach (string miid in matrixes.Keys)
                {
                    // Each matrix is handled in its own try with an empty catch, so a failure in
                    // one matrix (for example a null mtx from the as-cast) skips only that matrix
                    // and the remaining ones are still processed.
                    try
                    {
                        DisposableMatrix mtx = items.Item(miid).Specific as DisposableMatrix;
                        int rowCount = mtx.RowCount;
                        if (rowCount > 0)
                        {
                            // Matrix rows are addressed from 1, hence i + 1: with rowCount 3 the
                            // cells of rows 1, 2 and 3 are read.
                            for (int i = 0; i < rowCount; i++)
                            {
                                // dynamic lets the code read Value and set String on the returned
                                // cell object without a cast; a member missing at run time throws
                                // and lands in the per-matrix catch.
                                dynamic value = mtx.GetCellSpecific(matrixes[miid], i + 1);
                                // Only cells holding exactly "ALL" are changed; their displayed
                                // string becomes the translated all-warehouses text, and every
                                // other warehouse code is left as it is.
                                if (value != null && value.Value == "ALL")
                                {
                                    value.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Costing_AllWarehouses");
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                
            }
            catch (Exception ex)
            {
                // throw; rethrows the caught exception with its original stack trace, so callers
                // see where the failure happened.
                throw;
            }
        }

        /// <summary>
        /// Initialize internal cost holder for item
        /// </summary>
        public static void InitializeCostHolder(string formUid, IItemCosting udo)
        {
            try
            {
                // An existing entry for this form UID is replaced by an empty list rather than
                // appended to, so calling this again after the document reloads does not double
                // the costs; a new UID gets a fresh entry.
                if (ItemCostingForm.CostHolder.ContainsKey(formUid))
                {
                    ItemCostingForm.CostHolder[formUid] = new List<Cost>();
                }
                else
                {
                    ItemCostingForm.CostHolder.Add(formUid, new List<Cost>());
                }

                // Only lines flagged DS_IsUsed are copied, in document line order, each as a Cost
                // built from the line's warehouse code, fixed and variable overhead subtotals and
                // item cost. Because the holder is a list, two used lines with the same warehouse
                // code give two entries.
                foreach (IItemCostingCostingDetails cd in udo.CostingDetails.Where(x => x.DS_IsUsed))
                {
                    ItemCostingForm.CostHolder[formUid].Add(new Cost(cd.U_WhsCode, cd.U_FixOHSubTotal, cd.U_VarOHSubTotal, cd.U_ItemCost));
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Initialize total cost holder for item
        /// </summary>
        public static void InitializeTotalCostHolder(string formUid, IItemCosting udo)
        {
            try
            {
                // As in InitializeCostHolder, the form's entry is reset to an empty dictionary
                // before filling, so totals from an earlier load never linger.
                if (ItemCostingForm.TotalCostHolder.ContainsKey(formUid))
                {
                    ItemCostingForm.TotalCostHolder[formUid] = new Dictionary<string, double>();
                }
                else
                {
                    ItemCostingForm.TotalCostHolder.Add(formUid, new Dictionary<string, double>());
                }

                // For BOM items a line counts only when it has a routing table code, the document
                // has a BOM table code, and CostingTools.CheckBomDefaultRouting returns true for
                // that BOM code and the line's U_RtgCode; the two string checks run first, so the
                // call is skipped when either is empty. DS_IsUsed is not checked in this branch.
                if (udo.DS_IsBom)
                {
                    foreach (IItemCostingRolledCostPrecision rcp in udo.RolledCostPrecision)
                    {
                        if (!string.IsNullOrEmpty(rcp.DS_RoutingTableCode) && !string.IsNullOrEmpty(udo.DS_BomTableCode) && API.Documents.Costing.CostingTools.CheckBomDefaultRouting(string.Empty, udo.DS_BomTableCode, rcp.U_RtgCode))
                        {

                            // The first qualifying line for a warehouse wins and later lines with
                            // the same U_WhsCode are ignored, which also keeps Add from throwing
                            // on a duplicate key. E.g. lines (W1, 10), (W1, 12), (W2, 5) give {W1:
                            // 10, W2: 5}.
                            if (!ItemCostingForm.TotalCostHolder[formUid].ContainsKey(rcp.U_WhsCode))
                            {
                                ItemCostingForm.TotalCostHolder[formUid].Add(rcp.U_WhsCode, rcp.DS_TCTotal);
                            }
                        }
                    }
                }
                else
                {
                    // Non-BOM items filter on DS_IsUsed instead of the routing check; the
                    // first-wins rule per warehouse is the same.
                    foreach (IItemCostingRolledCostPrecision rcp in udo.RolledCostPrecision.Where(x => x.DS_IsUsed))
                    {
                        if (!ItemCostingForm.TotalCostHolder[formUid].ContainsKey(rcp.U_WhsCode))
                        {
                            ItemCostingForm.TotalCostHolder[formUid].Add(rcp.U_WhsCode, rcp.DS_TCTotal);
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Get state of Item Cost warehouse management
        /// </summary>
        public static bool GetItemCostWarehouseManagementState()
        {
            try
            {
                // Wraps CostingTools.GetIsItemCostManagedPerWarehouse with an empty string
                // argument, the same call InitializeWarehouseColumn uses for its early return.
                return CostingTools.GetIsItemCostManagedPerWarehouse(string.Empty);
            }
            catch (Exception ex)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Update standard cost methods
        /// </summary>
        public static void UpdateCostingDetailsTypes(IItemCosting udo)
        {
            try
            {
                // Only for valuation method "S" on a non-BOM item are used costing detail lines
                // converted: AC becomes ML and AN becomes MN, so with the labels set in
                // RebuildCostingDetailsTypeComboBox, Automatic turns into Manual and the
                // no-roll-up variant keeps its no-roll-up form. This matches
                // SetCostingDetailsMatrix, which offers no AC or AN in the type list for that same
                // case. PL, PN, ML, MN and unused lines are unchanged.
                if (udo.DS_ItemValuationMethod == "S")
                {
                    if (!udo.DS_IsBom)
                    {
                        foreach (IItemCostingCostingDetails cd in udo.CostingDetails.Where(cd => cd.DS_IsUsed))
                        {
                            if (cd.U_Type == "AC")
                            {
                                cd.U_Type = "ML";
                            }
                            else if (cd.U_Type == "AN")
                            {
                                cd.U_Type = "MN";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// UPdate standard cost methods on coproducts and scrap
        /// </summary>
        public static void UpdateCoproductsScrapTypes(IItemCosting udo)
        {
            try
            {
                // Runs only for BOM items and, unlike UpdateCostingDetailsTypes, ignores the
                // valuation method: each used coproduct and scrap line of type AC or AN becomes ML
                // or MN respectively.
                if (udo.DS_IsBom)
                {
                    foreach (IItemCostingCoproducts cpr in udo.Coproducts.Where(cpr => cpr.DS_IsUsed))
                    {
                        if (cpr.U_Type == "AC")
                        {
                            cpr.U_Type = "ML";
                        }
                        else if (cpr.U_Type == "AN")
                        {
                            cpr.U_Type = "MN";
                        }
                    }

                    foreach (IItemCostingScrap scr in udo.Scrap.Where(scr => scr.DS_IsUsed))
                    {
                        if (scr.U_Type == "AC")
                        {
                            scr.U_Type = "ML";
                        }
                        else if (scr.U_Type == "AN")
                        {
                            scr.U_Type = "MN";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Setting Price List column
        /// </summary>
        public static void InitializePriceListColumns(DisposableForm form, string matrix, string column, List<PriceList> priceList)
        {
            try
            {
                // A null or empty price list returns before the combo box is touched, so whatever
                // values it already held are kept rather than cleared.
                if (priceList == null || priceList.Count == 0)
                    return;

                if (form.TypeEx != "DORBEFEN_ItmCst")
                    return;

                if (string.IsNullOrEmpty(matrix) || string.IsNullOrEmpty(column))
                    return;

                // Reads the combo box from row 0 of the named column; a missing matrix or a cell
                // that is not a combo box makes one of these as-casts yield null, and the
                // following member access throws.
                DisposableComboBox cbx = (form.Items.Item(matrix).Specific as DisposableMatrix).GetCellSpecific(column, 0) as DisposableComboBox;

                // Removes index 0 until the list is empty, so repeated calls replace the choices
                // instead of piling up duplicates.
                while (cbx.ValidValues.Count != 0)
                {
                    cbx.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                
                // Each price list is added with its numeric Id as the value and its Name as the
                // description, in list order; the two fixed entries "PP" and "EP" follow last with
                // translated descriptions and cannot clash with the numeric IDs.
                for (int i = 0; i < priceList.Count; i++)
                {
                    cbx.ValidValues.Add(priceList[i].Id.ToString(), priceList[i].Name);
                }

                cbx.ValidValues.Add("PP", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastPurchasePrice"));
                cbx.ValidValues.Add("EP", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastEvaluatedPrice"));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the available price lists through ItemUtils.GetPriceLists and turns them into
        /// PriceList objects for InitializePriceListColumns and similar callers.
        /// </summary>
        public static List<PriceList> GetPriceList()
        {
            try
            {
                List<CylaLia.ProcessForce.API.Tools.CodeDescriptionContainer> priceLists;
                List<PriceList> priceList;
                try
                {
                    priceLists = API.Tools.ItemUtils.GetPriceLists(string.Empty);
                    priceList = new List<PriceList>();
                    foreach (API.Tools.CodeDescriptionContainer pl in priceLists)
                    {
                        // Convert.ToInt32 requires each Code to be numeric; a non-numeric code,
                        // like any failure of the lookup itself, is wrapped in an exception with
                        // the message "Price list could not be retrieved." and the original as
                        // InnerException.
                        priceList.Add(new PriceList(Convert.ToInt32(pl.Code), pl.Description));
                    }
                }
                catch (Exception ex1)
                {
                    throw new Exception("Price list could not be retrieved.", ex1);
                }
                return priceList;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static void SetCostingDetailsColumns(DisposableForm form, IItemCosting udo)
        {
            try
            {
                try
                {
                    DisposableMatrix mtx = form.Items.Item("CstDtsMtx").Specific as DisposableMatrix;
                    // Document line i maps to matrix row i + 1; SetCurrentLine(i) is needed
                    // because U_Type and DS_IsItemOnStock are read from the collection's current
                    // line.
                    for (int i = 0; i < udo.CostingDetails.Count; i++)
                    {

                        udo.CostingDetails.SetCurrentLine(i);

                        // Lines with an empty type, and types outside the listed cases, are
                        // skipped and keep their existing cell settings.
                        if (!string.IsNullOrEmpty(udo.CostingDetails.U_Type))
                        {
                            switch (udo.CostingDetails.U_Type)
                            {
                                // AC and AN are handled identically. Column 5 is locked. With
                                // valuation "S" and a BOM, column 6 locks and column 7 is editable
                                // unless the category is "000" and the line's item is on stock.
                                // With F, A or B, category "000" and a BOM, column 6 opens and 7
                                // locks. Otherwise column 7 locks and column 6 is editable unless
                                // the category is "000". E.g. valuation F, category "010", no BOM:
                                // column 6 editable, column 7 locked.
                                case "AC":
                                    mtx.CommonSetting.SetCellEditable(i+1, 5, false);
                                    if (udo.DS_ItemValuationMethod == "S" && udo.DS_IsBom)
                                    {
                                        mtx.CommonSetting.SetCellEditable(i+1, 6, false);
                                        mtx.CommonSetting.SetCellEditable(i+1, 7, (udo.U_CostCategoryCode == "000" && udo.CostingDetails.DS_IsItemOnStock ? false : true));
                                    }
                                    else if ((udo.DS_ItemValuationMethod == "F" || udo.DS_ItemValuationMethod == "A" || udo.DS_ItemValuationMethod == "B") && udo.U_CostCategoryCode == "000" && udo.DS_IsBom)
                                    {
                                        mtx.CommonSetting.SetCellEditable(i+1, 6, true);
                                        mtx.CommonSetting.SetCellEditable(i+1, 7, false);
                                    }
                                    else
                                    {

                                        mtx.CommonSetting.SetCellEditable(i+1, 6, (udo.U_CostCategoryCode == "000" ? false : true));
                                        mtx.CommonSetting.SetCellEditable(i+1, 7, false);
                                    }
                                    break;
                                case "AN":
                                    mtx.CommonSetting.SetCellEditable(i+1, 5, false);
                                    if (udo.DS_ItemValuationMethod == "S" && udo.DS_IsBom)
                                    {
                                        mtx.CommonSetting.SetCellEditable(i+1, 6, false);
                                        mtx.CommonSetting.SetCellEditable(i+1, 7, (udo.U_CostCategoryCode == "000" && udo.CostingDetails.DS_IsItemOnStock ? false : true));
                                    }
                                    else if ((udo.DS_ItemValuationMethod == "F" || udo.DS_ItemValuationMethod == "A" || udo.DS_ItemValuationMethod == "B") && udo.U_CostCategoryCode == "000" && udo.DS_IsBom)
                                    {
                                        mtx.CommonSetting.SetCellEditable(i+1, 6, true);
                                        mtx.CommonSetting.SetCellEditable(i+1, 7, false);
                                    }
                                    else
                                    {
                                        mtx.CommonSetting.SetCellEditable(i+1, 6, (udo.U_CostCategoryCode == "000" ? false : true));
                                        mtx.CommonSetting.SetCellEditable(i+1, 7, false);
                                    }
                                    break;
                                // Price list types open column 5. Column 6 ends up editable in
                                // every combination except a valuation other than "S" on a non-BOM
                                // item with category "000"; column 7 is always locked here.
                                case "PL":
                                case "PN":
                                    mtx.CommonSetting.SetCellEditable(i+1, 5, true);
                                    if (udo.DS_ItemValuationMethod != "S")
                                    {
                                        if (udo.DS_IsBom)
                                        {
                                            mtx.CommonSetting.SetCellEditable(i+1, 6, true);
                                        }
                                        else
                                        {
                                            mtx.CommonSetting.SetCellEditable(i+1, 6, (udo.U_CostCategoryCode == "000" ? false : true));
                                        }
                                    }
                                    else
                                    {
                                        if (udo.DS_IsBom)
                                        {
                                            mtx.CommonSetting.SetCellEditable(i+1, 6, true);
                                        }
                                        else
                                        {
                                            mtx.CommonSetting.SetCellEditable(i+1, 6, true);
                                        }
                                    }
                                    mtx.CommonSetting.SetCellEditable(i+1, 7, false);
                                    break;
                                // Manual types lock columns 5 and 6. Column 7 is opened only when
                                // the valuation is not "S" and the line's item is not on stock; in
                                // every other case column 7 is not set, so it keeps whatever
                                // editability it had before this call.
                                case "ML":
                                case "MN":
                                    mtx.CommonSetting.SetCellEditable(i+1, 5, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 6, false);
                                    if (udo.DS_ItemValuationMethod != "S")
                                    {
                                        if (!udo.CostingDetails.DS_IsItemOnStock)
                                        {
                                            mtx.CommonSetting.SetCellEditable(i+1, 7, true);
                                        }
                                    }
                                    break;


                                default:
                                    break;
                            }
                        }
                    }

                    // These eight columns are locked for the whole matrix after the per-cell pass,
                    // whatever the line types are.
                    mtx.Columns.Item("lineNoCol").Editable = false;
                    mtx.Columns.Item("useCol").Editable = false;
                    mtx.Columns.Item("whsCol").Editable = false;
                    mtx.Columns.Item("fixOhCCol").Editable = false;
                    mtx.Columns.Item("fixOhSCol").Editable = false;
                    mtx.Columns.Item("varOhCCol").Editable = false;
                    mtx.Columns.Item("varOhSCol").Editable = false;
                    mtx.Columns.Item("totalCol").Editable = false;
                    udo.CostingDetails.SetCurrentLine(0);

                }
                catch (Exception ex1)
                {
                    // The error is registered with its message and exception and not rethrown, so
                    // the outer catch never sees it and the caller continues normally.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }


        }

        /// <summary>
        /// Same pattern as SetCostingDetailsColumns for the coproducts matrix, but editability
        /// depends only on U_Type: AC and AN open only column 9, PL and PN open columns 8 and 9, ML
        /// and MN open only column 10. Each listed type sets all three columns explicitly, so no
        /// earlier state carries over for those lines.
        /// </summary>
        public static void SetCoproductsColumns(DisposableForm form, IItemCosting udo)
        {
            try
            {
                try
                {
                    DisposableMatrix mtx = form.Items.Item("CoprodMtx").Specific as DisposableMatrix;

                    for (int i = 0; i < udo.Coproducts.Count; i++)
                    {
                        udo.Coproducts.SetCurrentLine(i);

                        if (!string.IsNullOrEmpty(udo.Coproducts.U_Type))
                        {
                            switch (udo.Coproducts.U_Type)
                            {
                                case "AC":
                                    mtx.CommonSetting.SetCellEditable(i+1, 8, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, true);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, false);
                                    break;
                                case "AN":
                                    mtx.CommonSetting.SetCellEditable(i+1, 8, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, true);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, false);
                                    break;
                                case "PL":
                                case "PN":
                                    mtx.CommonSetting.SetCellEditable(i+1, 8, true);
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, true);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, false);
                                    break;
                                case "ML":
                                    mtx.CommonSetting.SetCellEditable(i+1, 8, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, true);
                                    break;
                                case "MN":
                                    mtx.CommonSetting.SetCellEditable(i+1, 8, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, true);
                                    break;


                                default:
                                    break;
                            }
                        }
                    }

                    // Fourteen columns are locked by ID on every call, after the per-cell pass.
                    mtx.Columns.Item("lineNoCol").Editable = false;
                    mtx.Columns.Item("useCol").Editable = false;
                    mtx.Columns.Item("whsCol").Editable = false;
                    mtx.Columns.Item("seqNoCol").Editable = false;
                    mtx.Columns.Item("itmCodCol").Editable = false;
                    mtx.Columns.Item("itmNamCol").Editable = false;
                    mtx.Columns.Item("itmCPCol").Editable = false;
                    mtx.Columns.Item("itmCVlCol").Editable = false;
                    mtx.Columns.Item("rscCPCol").Editable = false;
                    mtx.Columns.Item("rscCVlCol").Editable = false;
                    mtx.Columns.Item("fixOhPCol").Editable = false;
                    mtx.Columns.Item("fixOhVCol").Editable = false;
                    mtx.Columns.Item("varOhPCol").Editable = false;
                    mtx.Columns.Item("varOhVCol").Editable = false;
                    udo.Coproducts.SetCurrentLine(0);
                }
                catch (Exception ex1)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static void SetScrapColumns(DisposableForm form, IItemCosting udo)
        {
            try
            {
                try
                {
                    DisposableMatrix mtx = form.Items.Item("ScrapMtx").Specific;

                    for (int i = 0; i < udo.Scrap.Count; i++)
                    {
                        udo.Scrap.SetCurrentLine(i);
                        if (!string.IsNullOrEmpty(udo.Scrap.U_Type))
                        {
                            switch (udo.Scrap.U_Type)
                            {
                                case "AC":
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, true);
                                    mtx.CommonSetting.SetCellEditable(i+1, 11, false);
                                    break;
                                case "AN":
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, true);
                                    mtx.CommonSetting.SetCellEditable(i+1, 11, false);
                                    break;
                                case "PL":
                                case "PN":
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, true);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, true);
                                    mtx.CommonSetting.SetCellEditable(i+1, 11, false);
                                    break;
                                case "ML":
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 11, true);
                                    break;
                                case "MN":
                                    mtx.CommonSetting.SetCellEditable(i+1, 9, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 10, false);
                                    mtx.CommonSetting.SetCellEditable(i+1, 11, true);
                                    break;


                                default:
                                    break;
                            }
                        }
                    }

                    // The same fourteen column IDs as in the coproducts matrix are locked here.
                    mtx.Columns.Item("lineNoCol").Editable = false;
                    mtx.Columns.Item("useCol").Editable = false;
                    mtx.Columns.Item("whsCol").Editable = false;
                    mtx.Columns.Item("seqNoCol").Editable = false;
                    mtx.Columns.Item("itmCodCol").Editable = false;
                    mtx.Columns.Item("itmNamCol").Editable = false;
                    mtx.Columns.Item("itmCPCol").Editable = false;
                    mtx.Columns.Item("itmCVlCol").Editable = false;
                    mtx.Columns.Item("rscCPCol").Editable = false;
                    mtx.Columns.Item("rscCVlCol").Editable = false;
                    mtx.Columns.Item("fixOhPCol").Editable = false;
                    mtx.Columns.Item("fixOhVCol").Editable = false;
                    mtx.Columns.Item("varOhPCol").Editable = false;
                    mtx.Columns.Item("varOhVCol").Editable = false;
                    udo.Scrap.SetCurrentLine(0);
                }
                catch (Exception ex1)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static double GetPrice(string itemCode, string priceListId)
        {
            double price;
            try
            {
                // Returns 0.0 without a lookup when either argument is null or empty, so callers
                // get a zero price for missing input rather than an exception.
                if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(priceListId))
                    return 0.0;

                try
                {
                    // A lookup failure is rethrown, so a caller can tell a failed lookup from a
                    // real zero price.
                    price = CylaLia.Core.DI.Tools.ItemUtils.GetPriceFormPriceList(string.Empty, itemCode, priceListId);
                }
                catch
                {
                    throw;
                }

                return price;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Acts only when the form is non-null, of type "DORBEFEN_ItmCst", and the document is
        /// non-null. It rebuilds the type choices, then sets editability for all columns, and for
        /// valuation "S" with category "000" also sets row editability by stock status. The cursor
        /// of CostingDetails is not reset afterwards.
        /// </summary>
        public static void SetCostingDetailsMatrix(DisposableForm form, IItemCosting udo)
        {
            try
            {
                if (form != null && form.TypeEx == "DORBEFEN_ItmCst" && udo != null)
                {
                    // Only valuation "S" on a non-BOM item gets the type list without AC and AN,
                    // matching the AC to ML and AN to MN conversion UpdateCostingDetailsTypes
                    // makes for the same case.
                    if (udo.DS_ItemValuationMethod == "S" && !udo.DS_IsBom)
                    {
                        RebuildCostingDetailsTypeComboBox(form, true);
                    }
                    else
                    {
                        RebuildCostingDetailsTypeComboBox(form, false);
                    }

                    // For valuation F, A or B, all columns are locked when the category is "000"
                    // and the item has no BOM; every other combination, and every other valuation
                    // method, unlocks all columns. E.g. valuation A, category "000", with a BOM:
                    // all editable.
                    if (udo.DS_ItemValuationMethod == "F" || udo.DS_ItemValuationMethod == "A" || udo.DS_ItemValuationMethod == "B")
                    {
                        if (udo.U_CostCategoryCode == "000" && !udo.DS_IsBom)
                        {
                            // Leaves the CostingDetails cursor on its last line before locking the
                            // columns.
                            udo.CostingDetails.SetCurrentLine(udo.CostingDetails.Count - 1);
                            SetMatrixColumns(form.Items.Item("CstDtsMtx").Specific as DisposableMatrix, false);
                        }
                        else
                        {
                            SetMatrixColumns(form.Items.Item("CstDtsMtx").Specific as DisposableMatrix, true);
                        }
                    }
                    else
                    {
                        SetMatrixColumns(form.Items.Item("CstDtsMtx").Specific as DisposableMatrix, true);
                    }

                    // With valuation "S" and category "000", each line that has a warehouse code
                    // gets its whole row locked if its item is on stock and unlocked otherwise;
                    // lines without a warehouse code are not touched, and the cursor is left on
                    // the last line.
                    if (udo.DS_ItemValuationMethod == "S" && udo.U_CostCategoryCode == "000")
                    {
                        DisposableCommonSettings commonSettings  = (form.Items.Item("CstDtsMtx").Specific as DisposableMatrix).CommonSetting;

                        for (int i = 0; i < udo.CostingDetails.Count; i++)
                        {
                            udo.CostingDetails.SetCurrentLine(i);
                            if (!string.IsNullOrEmpty(udo.CostingDetails.U_WhsCode))
                            {
                                if (udo.CostingDetails.DS_IsItemOnStock)
                                {
                                    commonSettings.SetRowEditable(i+1, false);
                                }
                                else
                                {
                                    commonSettings.SetRowEditable(i+1, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets Editable on each column by zero-based index, including the columns
        /// SetCostingDetailsColumns locks by ID, so calling this after that method with enable true
        /// reopens them.
        /// </summary>
        private static void SetMatrixColumns(DisposableMatrix mtx, bool enable)
        {
            for (int i = 0; i < mtx.Columns.Count; i++)
            {
                mtx.Columns.Item(i).Editable = enable;
            }
        }

        /// <summary>
        /// Clears the type column's valid values, then adds AC and AN only when isStandard is
        /// false, followed in every case by PL, PN, ML and MN with fixed English descriptions.
        /// </summary>
        private static void RebuildCostingDetailsTypeComboBox(DisposableForm form, bool isStandard)
        {
            if (form.TypeEx != "DORBEFEN_ItmCst")
                return;

            DisposableMatrixColumn typeCol = ((DisposableMatrix)form.Items.Item("CstDtsMtx").Specific).Columns.Item("typeCol");

            while (typeCol.ValidValues.Count > 0)
            {
                // Removing from the last index keeps each removal index valid as the count
                // shrinks, until no values remain.
                typeCol.ValidValues.Remove(typeCol.ValidValues.Count - 1, SAPbouiCOM.BoSearchKey.psk_Index);
            }

            if (!isStandard)
            {
                typeCol.ValidValues.Add("AC", "Automatic");
                typeCol.ValidValues.Add("AN", "Automatic (no roll-up)");
            }
            typeCol.ValidValues.Add("PL", "Price List");
            typeCol.ValidValues.Add("PN", "Price List (no roll-up)");
            typeCol.ValidValues.Add("ML", "Manual");
            typeCol.ValidValues.Add("MN", "Manual (no roll-up)");
        }
    }
}
