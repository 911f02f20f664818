/*
 * Handles the item events of the costed bill of materials form (form type "DORBEFEN_CstdBlMts"):
 * it keeps the matrix column settings, opens master data forms from row links and header links,
 * recalculates the view when options change, checks the batch size, and lays out controls on
 * resize. Most handlers look up the per-form CostedBillOfMaterialsGuiManager with
 * GetInstance(FormUID). They do nothing further when it returns null, and OnFormCloseAfter
 * disposes that instance. Row data comes from the "DataDt" data table, and single values come from
 * user data sources. Every COM object a handler fetches is released in a finally block.
 * Redraw-heavy work sits between Freeze(true) and a Freeze(false) in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings;
using SAPbouiCOM;
using System;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterials
{
    /// <summary>
    /// The attribute and HandleEvent name the same form type string, so both must change together
    /// if the form type is renamed.
    /// </summary>
    [EnableEvent("DORBEFEN_CstdBlMts")]
    internal class CostedBillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the form closes, while its matrix still exists, so the current column
        /// settings can be read and stored; OnFormCloseAfter then disposes the manager.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID,
                                               ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Reads the column layout off the live form and persists it with Save, so the next
                // opening can restore it.
                ColumnSettingsManager cm = new ColumnSettingsManager();
                cm.RetrieveFromForm(form);
                cm.Save();
            }
            finally
            {
                // The form reference is released even when reading or saving the settings throws.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles link arrows in the ItemCode column of DataMtx by the row's Type, opening the
        /// matching form itself; other columns and matrices are left alone.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID,
                                                       ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ItemCode")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Matrix rows are one-based while the data table is zero-based, so clicking
                    // matrix row 3 reads data table row 2; every lookup below uses the same
                    // offset.
                    ItemType type = this.GetType(form, itemEvent.Row - 1);
                    // Final and semi-finished goods open another costed bill of materials window
                    // for that row's own bill of materials.
                    if (type == ItemType.FinalGood || type == ItemType.SemiGood)
                    {
                        try
                        {
                            // The bill of materials code needs both the row's ItemCode and
                            // RevCode; if either is blank, or the extractor finds nothing, the
                            // result is empty and the link does nothing.
                            string code = this.GetBillOfMaterialsCode(form, itemEvent.Row - 1);
                            string cstCatCode = this.GetCostCategoryCode(form);
                            if (string.IsNullOrEmpty(code))
                            {
                                return;
                            }

                            // An empty cost category on this form falls back to "000" for the
                            // child window; InitializeForm must follow the constructor to show it.
                            CostedBillOfMaterialsGuiManager cm = new CostedBillOfMaterialsGuiManager("", code, string.IsNullOrEmpty(cstCatCode) ? "000" : cstCatCode);
                            cm.InitializeForm();
                        }
                        finally
                        {
                            // Bubbling is turned off in finally, so the default link handling is
                            // suppressed even on the early return for an empty code.
                            this.SetBubbleEvent(false);
                        }
                    }
                    else if (type == ItemType.RawMaterial
                             || type == ItemType.Coproduct
                             || type == ItemType.Scrap)
                    {
                        try
                        {
                            string itemCode = this.GetCode(form, itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(itemCode))
                            {
                                return;
                            }

                            // Opens the Items form through the application object for the code
                            // read from the clicked row.
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "4", itemCode);
                        }
                        finally
                        {
                            this.SetBubbleEvent(false);
                        }
                    }
                    else if (type == ItemType.Operation
                             || type == ItemType.Resource
                             || type == ItemType.Routing)
                    {
                        try
                        {
                            // Operation, resource and routing rows open the clicked row's own
                            // operation, resource or routing.
                            string code = type == ItemType.Operation ? this.GetOperationCode(form, itemEvent.Row - 1) : type == ItemType.Resource ? this.GetResourceCode(form, itemEvent.Row - 1) : this.GetRoutingCode(form, itemEvent.Row - 1);
                            // Either a blank ItemCode cell or no match from the extractor gives an
                            // empty code here; the finally below still cancels bubbling.
                            if (string.IsNullOrEmpty(code))
                            {
                                return;
                            }

                            // Each of the three types maps to its own form type, and the code
                            // found above is passed as the record key.
                            FormOpener.OpenMasterDataForm(type == ItemType.Operation ? "DORBEFEN_14" : type == ItemType.Resource ? "DORBEFEN_12" : "DORBEFEN_13", code);
                        }
                        finally
                        {
                            this.SetBubbleEvent(false);
                        }
                    }
                }
                finally
                {
                    // For rows whose Type matches none of the branches, bubbling is left as is and
                    // only the form reference is released.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Dispatches presses on header links and buttons by ItemUID; each handled branch cancels
        /// bubbling so that only the code here reacts.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID,
                                                 ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Column settings are refreshed on every item press before the UID check,
                // including presses on items not handled below.
                ColumnSettingsManager cm = new ColumnSettingsManager();
                cm.RetrieveFromForm(form);
                cm.RefreshColumns();
                // Bubbling is cancelled before the manager lookup, so the press is swallowed even
                // when no manager exists for this form.
                if (itemEvent.ItemUID == "RevCodeLnk")
                {
                    this.SetBubbleEvent(false);
                    CostedBillOfMaterialsGuiManager bomForm = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (bomForm != null)
                    {
                        // Resolves the item details code from the manager's ItemCode; an empty
                        // result stops without opening anything.
                        string itemCode = CostedBillOfMaterialsDataManager.GetItemDetailsCode("", bomForm.ItemCode);
                        if (string.IsNullOrEmpty(itemCode))
                        {
                            return;
                        }

                        // Opens the item details master form as ObjectTypes.ItemDetails for the
                        // code looked up above.
                        FormOpener.OpenMasterDataForm("DORBEFEN_1", itemCode, ObjectTypes.ItemDetails, false);
                    }
                }
                else if (itemEvent.ItemUID == "CostCatLnk")
                {
                    this.SetBubbleEvent(false);
                    // Opens the cost category form directly; it needs no manager and no data from
                    // this form.
                    FormDispatcher.Dispatch("DORBEFEN_CCCT").LoadForm();
                }
                else if (itemEvent.ItemUID == "ItmCodeLnk")
                {
                    this.SetBubbleEvent(false);
                    CostedBillOfMaterialsGuiManager bomForm = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (bomForm != null)
                    {
                        // Both the item and the revision must be set, because the bill of
                        // materials code is looked up by the pair.
                        if (string.IsNullOrEmpty(bomForm.ItemCode))
                        {
                            return;
                        }

                        if (string.IsNullOrEmpty(bomForm.RevisionCode))
                        {
                            return;
                        }

                        // The pair is turned into a bill of materials code, and an empty result
                        // means no match, so nothing opens.
                        string code = BillOfMaterialsExtractor.GetCode("", bomForm.ItemCode, bomForm.RevisionCode);
                        if (string.IsNullOrEmpty(code))
                        {
                            return;
                        }

                        FormOpener.OpenMasterDataForm("DORBEFEN_2", code, ObjectTypes.BillOfMaterials, false);
                    }
                }
                else if (itemEvent.ItemUID == "RoutingLnk")
                {
                    this.SetBubbleEvent(false);
                    CostedBillOfMaterialsGuiManager bomForm = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (bomForm != null)
                    {
                        // Asks the data manager for the bill of materials selected for this item
                        // and revision; the routing form is then opened keyed by that bill of
                        // materials code.
                        string bomCode = CostedBillOfMaterialsDataManager.GetSelectedBillOfMaterialsCode("", bomForm.ItemCode, bomForm.RevisionCode);
                        if (string.IsNullOrEmpty(bomCode))
                        {
                            return;
                        }

                        // Opens form type "DORBEFEN_81" as ObjectTypes.BillOfMaterials, passing
                        // the bill of materials code rather than a routing code.
                        FormOpener.OpenMasterDataForm("DORBEFEN_81", bomCode, ObjectTypes.BillOfMaterials, false);
                    }
                }
                else if (itemEvent.ItemUID == "ExpAllBtn")
                {
                    try
                    {
                        // Freezing suppresses redraws while every matrix row expands, and the
                        // finally always unfreezes, even when ExpandAll throws.
                        form.Freeze(true);
                        this.SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager listController = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (listController != null)
                        {
                            listController.ExpandAll(form);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "SaveBtn")
                {
                    try
                    {
                        form.Freeze(true);
                        this.SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager listController = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (listController != null)
                        {
                            // The success message appears only when a manager exists and Save
                            // returns without throwing.
                            listController.Save(form);
                            StatusBarTools.DisplayMessage("CostedBillOfMaterials_DataHasBeenSavedInTheReportDatabaseTable");
                        }
                    }
                    catch (Exception exception)
                    {
                        StatusBarTools.DisplayErrorMessage("CostedBillOfMaterials_AnErrorOccuredWhileDataWasSaving", exception.Message);
                        ExceptionHandler.RegisterError(exception.Message, true, exception);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "ColAllBtn")
                {
                    try
                    {
                        form.Freeze(true);
                        this.SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager listController = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (listController != null)
                        {
                            // Unlike Save, exceptions from CollapseAll are not caught here; they
                            // leave after the form is unfrozen and released.
                            listController.CollapseAll(form);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "RefreshBtn")
                {
                    try
                    {
                        form.Freeze(true);
                        this.SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager listController = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (listController != null)
                        {
                            // Rebuilds the view for the routing currently chosen on the form, with
                            // the same false and 1 arguments the option handlers pass.
                            listController.UpdateForm(form, CostedBillOfMaterialsGuiManager.GetRoutingCode(form), false, 1);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// All four option check boxes get the same handling after the click has taken effect:
        /// recalculate for the current routing, then refresh the original batch size.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID,
                                                ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "UseRealCbx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freeze comes first so the matrix rebuild and batch size refresh redraw once;
                    // the finally unfreezes and releases the form even if either throws.
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager manager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (manager != null)
                    {
                        string routingCode = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                        // The routing is read from the form at this point, so the rebuild uses
                        // whatever routing is selected when the box is ticked.
                        manager.UpdateForm(form, routingCode, false, 1);
                        // Runs after UpdateForm, so the original batch size reflects the options
                        // just applied.
                        manager.RefreshOriginalBatchSize(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "UseFGBSCbx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager manager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (manager != null)
                    {
                        string routingCode = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                        manager.UpdateForm(form, routingCode, false, 1);
                        manager.RefreshOriginalBatchSize(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "UseOCPCCbx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager manager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (manager != null)
                    {
                        string routingCode = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                        manager.UpdateForm(form, routingCode, false, 1);
                        manager.RefreshOriginalBatchSize(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "UseOSCCCbx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager manager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (manager != null)
                    {
                        string routingCode = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                        manager.UpdateForm(form, routingCode, false, 1);
                        manager.RefreshOriginalBatchSize(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnComboSelectAfter(string FormUID,
                                                ref PItemEvent itemEvent)
        {
            // A change of routing or cost category needs only a recalculation, not a reload of the
            // underlying data.
            if (itemEvent.ItemUID == "RoutingCmb" || itemEvent.ItemUID == "CostCatCmb")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager manager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (manager != null)
                    {
                        string routingCode = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                        manager.UpdateForm(form, routingCode, false, 1);
                        manager.RefreshOriginalBatchSize(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "RevCodeCmb")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager manager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (manager != null)
                    {
                        // Reloads the data manager for the new revision first; the routing list
                        // and the recalculation below depend on it.
                        manager.ReloadDataManager(form, "");
                        // The routing list is refreshed before GetRoutingCode runs, so the routing
                        // passed on belongs to the new revision and not the old one.
                        manager.RefreshRoutings(form);
                        string routingCode = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                        manager.UpdateForm(form, routingCode, false, 1);
                        manager.RefreshOriginalBatchSize(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "ClcTypeCmb" && itemEvent.ItemChanged)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CalculationType calculationType = this.GetCalculationType(form);
                    // Enables or disables controls for dynamic or static calculation before the
                    // view is recalculated.
                    CostedBillOfMaterialsGuiManager.SetControls(form, calculationType == CalculationType.Dynamic);
                    CostedBillOfMaterialsGuiManager manager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (manager != null)
                    {
                        string routingCode = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                        manager.UpdateForm(form, routingCode, false, 1);
                        manager.RefreshOriginalBatchSize(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// After any click, column settings are refreshed; clicks on a Level column of a data row
        /// collapse that row, and clicks on Sym4Lbl spread the column widths evenly.
        /// </summary>
        public override void OnClickAfter(string FormUID,
                                          ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                ColumnSettingsManager cm = new ColumnSettingsManager();
                cm.RetrieveFromForm(form);
                cm.RefreshColumns();
                // Row -1 is excluded, so clicks that hit no data row are ignored; any column whose
                // UID starts with "Level" counts.
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.Row != -1 && itemEvent.ColUID.StartsWith("Level"))
                {
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager listController = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (listController != null)
                        {
                            // Uses the same one-based to zero-based row offset as the link
                            // handler.
                            listController.Collapse(form, itemEvent.Row - 1);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "Sym4Lbl")
                {
                    try
                    {
                        Items items = form.Items;
                        Item dataMtx = items.Item("DataMtx");
                        Matrix matrix = dataMtx.Specific as Matrix;
                        Columns columns = matrix.Columns;
                        try
                        {
                            form.Freeze(true);
                            // The first column is fixed at 20 wide, so that much is taken off the
                            // matrix width before the rest is shared.
                            int width = dataMtx.Width - 20;
                            int colCount = columns.Count;
                            // The divisor is the column count less five, while every column after
                            // the first gets colSize. With a matrix 620 wide and 10 columns: width
                            // 600, countCols 5, colSize 120.
                            int countCols = colCount - 5;
                            int colSize = width / countCols;

                            for (int i = 0; i < colCount; i++)
                            {
                                Column col = columns.Item(i);
                                try
                                {
                                    // Column 0 gets 20, which matches what was taken off the width
                                    // above.
                                    if (i == 0)
                                    {
                                        col.Width = 20;
                                    }
                                    else
                                    {
                                        col.Width = colSize;
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(col);
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(columns);
                            Memory.ReleaseComObject(matrix);
                            Memory.ReleaseComObject(dataMtx);
                            Memory.ReleaseComObject(items);
                        }
                    }
                    catch
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After the batch size box is validated, the typed value is parsed and the view is
        /// recalculated for that batch size.
        /// </summary>
        public override void OnValidateAfter(string FormUID,
                                             ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "BatSizeTbx")
            {
                Form form = itemEvent.CurrentForm;
                DataSource dataSources = form.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource batchSizeDataSource = userDataSources.Item("BatchSize");
                try
                {
                    // An empty box leaves the view unchanged and does not reset the value.
                    if (string.IsNullOrEmpty(batchSizeDataSource.ValueEx))
                    {
                        return;
                    }

                    double batchSize = 0;
                    try
                    {
                        // Parsed with the invariant culture, so "2.5" reads as 2.5 whatever the
                        // user's locale; text that fails to parse returns with no change.
                        batchSize = Convert.ToDouble(batchSizeDataSource.ValueEx, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        return;
                    }

                    // Zero or negative sizes become 1, and "1" is written back to the data source
                    // so the box shows the value that was actually used.
                    if (batchSize <= 0)
                    {
                        batchSize = 1;
                        batchSizeDataSource.ValueEx = 1.ToString();
                    }

                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager manager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (manager != null)
                        {
                            // Unlike the other UpdateForm calls, which pass false and 1, this one
                            // passes true and the entered batch size.
                            manager.UpdateForm(form, CostedBillOfMaterialsGuiManager.GetRoutingCode(form), true, batchSize);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    // The data sources and the form are released in finally, also on the early
                    // returns above.
                    Memory.ReleaseComObject(batchSizeDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Every layout offset in this class goes through here, and each is passed to
        /// FormTools.UpdateByFontSize with a fixed second argument of 10.
        /// </summary>
        private int UpdByFontSize(int value)
        {
            return FormTools.UpdateByFontSize(value, 10);
        }

        /// <summary>
        /// On resize, the matrix width follows the form, the bottom buttons move just below the
        /// matrix and line up from the right edge, and the totals area is set back to fixed
        /// positions.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID,
                                               ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            Item dataMtx = items.Item("DataMtx");
            Item ok = items.Item("1");
            Item cancel = items.Item("2");
            Item saveBtn = items.Item("SaveBtn");
            Item refreshBtn = items.Item("RefreshBtn");
            Item expandAllBtn = items.Item("ExpAllBtn");
            Item collapseAllBtn = items.Item("ColAllBtn");
            try
            {
                // The buttons sit a scaled 15 below the matrix's current bottom edge; the matrix
                // height itself is not changed here.
                int buttonTop = dataMtx.Height + dataMtx.Top + this.UpdByFontSize(15);
                // The matrix keeps a scaled margin of 32 from the form's width, the same margin
                // the right-most button uses below.
                dataMtx.Width = form.Width - this.UpdByFontSize(32);

                ok.Top = buttonTop;
                cancel.Top = buttonTop;

                saveBtn.Top = buttonTop;
                refreshBtn.Top = buttonTop;
                expandAllBtn.Top = buttonTop;
                collapseAllBtn.Top = buttonTop;

                // Buttons are placed from right to left, each a scaled 5 left of the one before.
                // Writing s(n) for the scaled value, with form width 1000, s(32)=32, s(5)=5 and
                // 65-wide buttons, collapse sits at 903, expand at 833, refresh at 763 and save at
                // 693.
                collapseAllBtn.Left = form.Width - this.UpdByFontSize(32) - collapseAllBtn.Width;
                expandAllBtn.Left = collapseAllBtn.Left - this.UpdByFontSize(5) - expandAllBtn.Width;
                refreshBtn.Left = expandAllBtn.Left - this.UpdByFontSize(5) - refreshBtn.Width;
                saveBtn.Left = refreshBtn.Left - this.UpdByFontSize(5) - saveBtn.Width;

                // Only the Left positions of the totals and options are reset here; their Top
                // values are left unchanged.
                this.KeepTotalControlsPosition(items);
            }
            finally
            {
                Memory.ReleaseComObject(collapseAllBtn);
                Memory.ReleaseComObject(expandAllBtn);
                Memory.ReleaseComObject(refreshBtn);
                Memory.ReleaseComObject(saveBtn);
                Memory.ReleaseComObject(cancel);
                Memory.ReleaseComObject(ok);
                Memory.ReleaseComObject(dataMtx);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reads the calculation type from the "CalcType" user data source.
        /// </summary>
        private CalculationType GetCalculationType(Form form)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource calcTypeDataSource = userDataSources.Item("CalcType");
            try
            {
                string value = calcTypeDataSource.ValueEx;
                // An empty value counts as dynamic.
                if (string.IsNullOrEmpty(value))
                {
                    return CalculationType.Dynamic;
                }

                // Only "D" means dynamic; any other non-empty value is treated as static.
                return value == "D" ? CalculationType.Dynamic : CalculationType.Static;
            }
            finally
            {
                Memory.ReleaseComObject(calcTypeDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Pins the option rows and totals columns to fixed, font-scaled x positions, so resizing
        /// the form does not move them.
        /// </summary>
        private void KeepTotalControlsPosition(Items items)
        {
            Item sum1Lbl = items.Item("TcMatLbl");
            Item sum1Tbx = items.Item("TcMatTbx");
            Item sum1PrTbx = items.Item("TcMPrTbx");

            Item sym1Lbl = items.Item("Sym1Lbl");

            Item sum2Lbl = items.Item("TcResLbl");
            Item sum2Tbx = items.Item("TcResTbx");
            Item sum2PrTbx = items.Item("TcRPrTbx");

            Item sym2Lbl = items.Item("Sym2Lbl");

            Item sum3Lbl = items.Item("TcFixLbl");
            Item sum3Tbx = items.Item("TcFixTbx");
            Item sum3PrTbx = items.Item("TcFPrTbx");

            Item sym3Lbl = items.Item("Sym3Lbl");

            Item sum4Lbl = items.Item("TcVarLbl");
            Item sum4Tbx = items.Item("TcVarTbx");
            Item sum4PrTbx = items.Item("TcVPrTbx");

            Item sym4Lbl = items.Item("Sym4Lbl");

            Item sumTLbl = items.Item("TcTotLbl");
            Item sumTTbx = items.Item("TcTotTbx");

            Item oBatSizeLbl = items.Item("OrgBSizLbl");
            Item oBatSizeTbx = items.Item("OrgBSizTbx");

            Item useRealLbl = items.Item("UseRealLbl");
            Item useRealCbx = items.Item("UseRealCbx");

            Item useOCPCLbl = items.Item("UseOCPCLbl");
            Item useOCPCCbx = items.Item("UseOCPCCbx");

            Item useOSCCLbl = items.Item("UseOSCCLbl");
            Item useOSCCCbx = items.Item("UseOSCCCbx");

            Item calcTypeLbl = items.Item("ClcTypeLbl");
            Item calcTypeCmb = items.Item("ClcTypeCmb");
            try
            {
                // Options column: labels at 305, the combo at 305+190 and the check boxes at
                // 305+295, all scaled.
                calcTypeLbl.Left = this.UpdByFontSize(305);
                calcTypeCmb.Left = this.UpdByFontSize(305 + 190);

                useRealLbl.Left = this.UpdByFontSize(305);
                useRealCbx.Left = this.UpdByFontSize(305 + 295);

                useOCPCLbl.Left = this.UpdByFontSize(305);
                useOCPCCbx.Left = this.UpdByFontSize(305 + 295);

                useOSCCLbl.Left = this.UpdByFontSize(305);
                useOSCCCbx.Left = this.UpdByFontSize(305 + 295);

                // Totals columns: labels at 645, amount boxes at 820, the second boxes at 895 and
                // symbol labels at 947, all scaled; the total and original batch size rows have no
                // second box or symbol.
                sum1Lbl.Left = this.UpdByFontSize(645);
                sum2Lbl.Left = this.UpdByFontSize(645);
                sum3Lbl.Left = this.UpdByFontSize(645);
                sum4Lbl.Left = this.UpdByFontSize(645);
                sumTLbl.Left = this.UpdByFontSize(645);
                oBatSizeLbl.Left = this.UpdByFontSize(645);

                sum1Tbx.Left = this.UpdByFontSize(820);
                sum2Tbx.Left = this.UpdByFontSize(820);
                sum3Tbx.Left = this.UpdByFontSize(820);
                sum4Tbx.Left = this.UpdByFontSize(820);
                sumTTbx.Left = this.UpdByFontSize(820);
                oBatSizeTbx.Left = this.UpdByFontSize(820);

                sum1PrTbx.Left = this.UpdByFontSize(895);
                sum2PrTbx.Left = this.UpdByFontSize(895);
                sum3PrTbx.Left = this.UpdByFontSize(895);
                sum4PrTbx.Left = this.UpdByFontSize(895);

                sym1Lbl.Left = this.UpdByFontSize(947);
                sym2Lbl.Left = this.UpdByFontSize(947);
                sym3Lbl.Left = this.UpdByFontSize(947);
                sym4Lbl.Left = this.UpdByFontSize(947);
            }
            finally
            {
                Memory.ReleaseComObject(calcTypeCmb);
                Memory.ReleaseComObject(calcTypeLbl);
                Memory.ReleaseComObject(useOSCCCbx);
                Memory.ReleaseComObject(useOSCCLbl);
                Memory.ReleaseComObject(useOCPCCbx);
                Memory.ReleaseComObject(useOCPCLbl);
                Memory.ReleaseComObject(useRealCbx);
                Memory.ReleaseComObject(useRealLbl);
                Memory.ReleaseComObject(oBatSizeTbx);
                Memory.ReleaseComObject(oBatSizeLbl);
                Memory.ReleaseComObject(sumTTbx);
                Memory.ReleaseComObject(sumTLbl);
                Memory.ReleaseComObject(sym4Lbl);
                Memory.ReleaseComObject(sum4PrTbx);
                Memory.ReleaseComObject(sum4Tbx);
                Memory.ReleaseComObject(sum4Lbl);
                Memory.ReleaseComObject(sym3Lbl);
                Memory.ReleaseComObject(sum3PrTbx);
                Memory.ReleaseComObject(sum3Tbx);
                Memory.ReleaseComObject(sum3Lbl);
                Memory.ReleaseComObject(sym2Lbl);
                Memory.ReleaseComObject(sum2PrTbx);
                Memory.ReleaseComObject(sum2Tbx);
                Memory.ReleaseComObject(sum2Lbl);
                Memory.ReleaseComObject(sym1Lbl);
                Memory.ReleaseComObject(sum1PrTbx);
                Memory.ReleaseComObject(sum1Tbx);
                Memory.ReleaseComObject(sum1Lbl);
            }
        }

        /// <summary>
        /// Disposes the manager instance kept for this form UID, so later lookups for that UID
        /// return no stale instance.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID,
                                              ref PItemEvent itemEvent)
        {
            CostedBillOfMaterialsGuiManager.DisposeInstance(FormUID);
        }

        /// <summary>
        /// Only events from the costed bill of materials form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CstdBlMts";
        }

        /// <summary>
        /// Returns the raw "CstCatCode" user data source value, which may be empty; the link
        /// handler substitutes "000" in that case.
        /// </summary>
        private string GetCostCategoryCode(Form form)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource costingCategoryCode = userDataSources.Item("CstCatCode");
            try
            {
                return costingCategoryCode.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(costingCategoryCode);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Returns the ItemCode cell of the given zero-based row of "DataDt" as a string, for rows
        /// that are plain items.
        /// </summary>
        private string GetCode(Form form, int rowNo)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("DataDt");
            try
            {
                return dataTable.GetValue("ItemCode", rowNo).ToString();
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Converts the row's ItemCode cell into an operation code through
        /// BillOfMaterialsExtractor.
        /// </summary>
        private string GetOperationCode(Form form, int rowNo)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("DataDt");
            try
            {
                // Declared dynamic, so the IsNullOrEmpty check and the extractor call below are
                // bound at run time on the string value.
                dynamic code = dataTable.GetValue("ItemCode", rowNo).ToString();

                // A blank cell returns "" without querying the extractor; the caller treats "" as
                // nothing to open.
                if (string.IsNullOrEmpty(code))
                {
                    return "";
                }

                return BillOfMaterialsExtractor.GetOperationCode("", code);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Same lookup as GetOperationCode, but resolves a resource code.
        /// </summary>
        private string GetResourceCode(Form form, int rowNo)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("DataDt");
            try
            {
                dynamic code = dataTable.GetValue("ItemCode", rowNo).ToString();

                if (string.IsNullOrEmpty(code))
                {
                    return "";
                }

                return BillOfMaterialsExtractor.GetResourceCode("", code);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Same lookup as GetOperationCode, but resolves a routing code; this overload takes a row
        /// number, while CostedBillOfMaterialsGuiManager.GetRoutingCode(form) reads the form's
        /// selected routing.
        /// </summary>
        private string GetRoutingCode(Form form, int rowNo)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("DataDt");
            try
            {
                dynamic code = dataTable.GetValue("ItemCode", rowNo).ToString();

                if (string.IsNullOrEmpty(code))
                {
                    return "";
                }

                return BillOfMaterialsExtractor.GetRoutingCode("", code);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Builds the row's bill of materials code from its ItemCode and RevCode cells.
        /// </summary>
        private string GetBillOfMaterialsCode(Form form, int rowNo)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("DataDt");
            try
            {
                dynamic itemCode = dataTable.GetValue("ItemCode", rowNo).ToString();
                dynamic revisionCode = dataTable.GetValue("RevCode", rowNo).ToString();
                // Both cells must be non-empty, otherwise "" is returned and the extractor is not
                // called.
                if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revisionCode))
                {
                    return "";
                }

                return BillOfMaterialsExtractor.GetCode("", itemCode, revisionCode);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// This overload takes a form and a row, so it is separate from object.GetType(). It reads
        /// the row's Type cell.
        /// </summary>
        private ItemType GetType(Form form, int rowNo)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("DataDt");
            try
            {
                // The cell text is converted to ItemType through an explicit cast from string.
                return (ItemType)dataTable.GetValue("Type", rowNo).ToString();
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
