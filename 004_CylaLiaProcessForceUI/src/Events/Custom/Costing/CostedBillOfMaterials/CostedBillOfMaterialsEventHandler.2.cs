/*
 * Handles the UI events of the costed bill of materials form. It saves and reapplies matrix column
 * settings, turns link and button presses into navigation or into calls on the per-form
 * CostedBillOfMaterialsGuiManager, and lays out the controls after a resize. Most handlers look up
 * that manager by FormUID with GetInstance and do nothing more when none is found;
 * OnFormCloseAfter disposes it. Row-level actions read the "DataDt" data table through small
 * private getters that take the matrix's 1-based row minus one. Option, combo and batch size
 * changes end in UpdateForm with the routing code read from the form, inside
 * Freeze(true)/Freeze(false) pairs, and fetched COM objects are released with
 * Memory.ReleaseComObject in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using System;
using System.Globalization;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using ItemType = CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data.ItemType;
using Column = SAPbouiCOM.Column;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterials
{
    /// <summary>
    /// HandleEvent checks the same form type string, so the attribute and that check must change
    /// together.
    /// </summary>
    [EnableEvent("DORBEFEN_CstdBlMts")]
    class CostedBillOfMaterialsEventHandler : ApplicationItemEvent
    {
        //=========================================================================================================================================
        // Constructor
        //=========================================================================================================================================
        #region Constructor

        public CostedBillOfMaterialsEventHandler() : base()
        {
        }

        #endregion

        //=========================================================================================================================================
        // Methods
        //=========================================================================================================================================
        #region Methods

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Declared before the try so the finally block can reach it whether or not CurrentForm
            // was read.
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                // This runs in the Before close event, so the column settings are read while the
                // form still exists and are then saved.
                ColumnSettingsManager manager = new ColumnSettingsManager();
                manager.RetrieveFromForm(form);
                manager.Save();
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Turns the link arrow in the ItemCode column of DataMtx into navigation chosen by the
        /// row's item type. Final and semi goods open another costed bill of materials window. Raw
        /// materials, coproducts and scrap open the items form. Operations, resources and routings
        /// open their master data forms. For any other type nothing is done, and the default link
        /// action is left to run.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Other columns and matrices keep their default link action, and the form is never
            // fetched for them.
            if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ItemCode")
            {
                Form form = null;
                try
                {
                    form = itemEvent.CurrentForm;
                    // itemEvent.Row counts matrix rows from 1, while the DataDt table is 0-based.
                    // Clicking matrix row 3 therefore reads table row 2, and every getter below
                    // gets the same Row - 1.
                    ItemType type = GetType(form, itemEvent.Row - 1);
                    if (type == ItemType.FinalGood || type == ItemType.SemiGood)
                    {
                        try
                        {
                            // An empty code means the row lacks its item code or its revision. The
                            // return still passes through the finally below, so the default link
                            // action is cancelled even though no window opens.
                            string code = GetBillOfMaterialsCode(form, itemEvent.Row - 1);
                            string costCatCode = GetCostCategoryCode(form);
                            if (string.IsNullOrEmpty(code))
                                return;
                            // A new manager is built for the row's bill of materials and shown
                            // with InitializeForm. When the form's cost category is empty, "000"
                            // is passed instead.
                            CostedBillOfMaterialsGuiManager manager = new CostedBillOfMaterialsGuiManager("", code, string.IsNullOrEmpty(costCatCode) ? "000" : costCatCode);
                            manager.InitializeForm();
                        }
                        finally
                        {
                            // Placed in finally so the default link handling is cancelled on every
                            // exit from this branch, including the early return and an exception
                            // from InitializeForm.
                            SetBubbleEvent(false);
                        }
                    }
                    else if (type == ItemType.RawMaterial || type == ItemType.Coproduct || type == ItemType.Scrap)
                    {
                        try
                        {
                            // For these types the row's ItemCode value is used as it stands, with
                            // no extractor lookup.
                            string code = GetCode(form, itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(code))
                                return;
                            // Opens the application's items form (fo_Items, form type "4") on the
                            // row's code.
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "4", code);
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }
                    else if (type == ItemType.Operation || type == ItemType.Resource || type == ItemType.Routing)
                    {
                        try
                        {
                            // The row's own operation, resource or routing opens in its master
                            // data form; a code not found there opens nothing.
                            string code = type == ItemType.Operation ? GetOperationCode(form, itemEvent.Row - 1) : type == ItemType.Resource ? GetResourceCode(form, itemEvent.Row - 1) : GetRoutingCode(form, itemEvent.Row - 1);
                            if (string.IsNullOrEmpty(code))
                                return;
                            // The form type is chosen by the same row-type order as the code
                            // lookup above, so the two selections must stay aligned.
                            FormOpener.OpenMasterDataForm(type == ItemType.Operation ? "DORBEFEN_14" : type == ItemType.Resource ? "DORBEFEN_12" : "DORBEFEN_13", code);
                        }
                        finally
                        {
                            SetBubbleEvent(false);
                        }
                    }
                }
                finally
                {
                    // The form is released here for every row, including rows whose type matched
                    // none of the branches.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Runs before every item press on the form. Column settings are re-read and reapplied
        /// first, for any item. Only then does the UID decide whether a link opens another form or
        /// a button acts on the per-form GUI manager. Each recognised UID cancels the default press
        /// with SetBubbleEvent(false); all other UIDs keep it.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                // The column refresh runs on every press, even for items that none of the branches
                // below handle.
                ColumnSettingsManager manager = new ColumnSettingsManager();
                manager.RetrieveFromForm(form);
                manager.RefreshColumns();

                if (itemEvent.ItemUID == "RevCodeLnk")
                {
                    // The press is cancelled before the manager lookup, so it is swallowed even
                    // when no manager exists or no code is found.
                    SetBubbleEvent(false);
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (guiManager == null)
                        return;
                    // Looks up the item details code for the manager's item. The item master data
                    // form opens only when that lookup returns a non-empty code.
                    string code = CostedBillOfMaterialsDataManager.GetItemDetailsCode("", guiManager.ItemCode);
                    if (string.IsNullOrEmpty(code))
                        return;
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", code, API.Core.ObjectTypes.ItemMasterData);
                }
                else if (itemEvent.ItemUID == "CostCatLnk")
                {
                    SetBubbleEvent(false);
                    // Opens the cost category form through the dispatcher; no value from this form
                    // is passed to it.
                    FormDispatcher.Dispatch("DORBEFEN_CCCT").LoadForm();
                }
                    
                else if (itemEvent.ItemUID == "ItmCodeLnk")
                {
                    SetBubbleEvent(false);
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (guiManager == null)
                        return;
                    // The item code and the revision code must both be set. If either is missing,
                    // the press stays cancelled and nothing opens.
                    if (string.IsNullOrEmpty(guiManager.ItemCode))
                        return;
                    if (string.IsNullOrEmpty(guiManager.RevisionCode))
                        return;
                    FormOpener.OpenBillOfMaterials(guiManager.ItemCode, guiManager.RevisionCode);
                }
                else if (itemEvent.ItemUID == "RoutingLnk")
                {
                    SetBubbleEvent(false);
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (guiManager == null)
                        return;
                    // The code comes from the bill of materials selected for the item and
                    // revision, not from the routing combo, and it opens form type "DORBEFEN_81".
                    string code = CostedBillOfMaterialsDataManager.GetSelectedBillOfMaterialsCode("", guiManager.ItemCode, guiManager.RevisionCode);
                    if (string.IsNullOrEmpty(code))
                        return;
                    FormOpener.OpenMasterDataForm("DORBEFEN_81", code);
                }
                else if (itemEvent.ItemUID == "ExpAllBtn")
                {
                    try
                    {
                        // The finally below thaws the form even if ExpandAll throws.
                        form.Freeze(true);
                        SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                            guiManager.ExpandAll(form);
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
                        SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            // The success message appears only when a manager was found and Save
                            // returned without throwing.
                            guiManager.Save(form);
                            StatusBarTools.DisplayMessage("CostedBillOfMaterials_DataHasBeenSavedInTheReportDatabaseTable");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are shown on the status bar and registered with the exception
                        // handler but not rethrown. The finally still thaws the form, and the
                        // outer finally releases it.
                        StatusBarTools.DisplayErrorMessage("CostedBillOfMaterials_AnErrorOccuredWhileDataWasSaving", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                        SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                            guiManager.CollapseAll(form);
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
                        SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            // Uses the routing currently chosen on the form and passes false as
                            // the third argument. The batch size path in OnValidateAfter passes
                            // true and the new size instead.
                            guiManager.UpdateForm(form, CostedBillOfMaterialsGuiManager.GetRoutingCode(form), false);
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
        /// Reacts after one of the four option checkboxes has been toggled. Each branch runs the
        /// same steps inside a freeze: the form is redrawn for the routing currently on the form,
        /// then the original batch size is refreshed. The form is fetched only for these UIDs, so
        /// other presses touch no COM object here.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                if (itemEvent.ItemUID == "UseRealCbx")
                {
                    // Fetched inside the branch and released in the inner finally, together with
                    // the thaw.
                    form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            string code = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                            // The combo handlers use the same order: UpdateForm first, then
                            // RefreshOriginalBatchSize.
                            guiManager.UpdateForm(form, code, false);
                            guiManager.RefreshOriginalBatchSize(form);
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
                    // Same steps as the UseRealCbx branch.
                    form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            string code = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                            guiManager.UpdateForm(form, code, false);
                            guiManager.RefreshOriginalBatchSize(form);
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
                    form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            string code = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                            guiManager.UpdateForm(form, code, false);
                            guiManager.RefreshOriginalBatchSize(form);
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
                    form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            string code = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                            guiManager.UpdateForm(form, code, false);
                            guiManager.RefreshOriginalBatchSize(form);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Runs after every click. Column settings are reapplied first. A click in a Level column
        /// of DataMtx then collapses that row's branch, and a click on the Sym4Lbl label spreads
        /// the matrix columns across its width.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                ColumnSettingsManager manager = new ColumnSettingsManager();
                manager.RetrieveFromForm(form);
                manager.RefreshColumns();

                if (itemEvent.ItemUID == "DataMtx")
                {
                    // A Row of -1 is skipped; any other row reaches Collapse as the 0-based table
                    // row, Row - 1.
                    if (itemEvent.Row != -1)
                    {
                        // Any column whose UID begins with "Level" triggers the collapse, so
                        // several level columns share this behaviour.
                        if (itemEvent.ColUID.StartsWith("Level"))
                        {
                            try
                            {
                                form.Freeze(true);
                                CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                                if (guiManager != null)
                                    guiManager.Collapse(form, itemEvent.Row - 1);
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                    }
                }
                else if (itemEvent.ItemUID == "Sym4Lbl")
                {
                    try
                    {
                        Items items = form.Items;
                        Item item = items.Item("DataMtx");
                        Matrix matrix = item.Specific as Matrix;
                        Columns columns = matrix.Columns;
                        try
                        {
                            form.Freeze(true);
                            // The first column keeps a fixed width of 20, and the rest of the
                            // matrix width is divided by the column count less five. For example,
                            // a matrix 1020 wide with 25 columns gives width 1000, divisor 20 and
                            // cWidth 50, and every column after the first is set to 50.
                            int width = item.Width - 20;
                            int count = columns.Count;
                            int countOnColumns = count - 5;
                            // Integer division drops the remainder. With exactly five columns the
                            // divisor is zero, and the resulting DivideByZeroException ends up in
                            // the outer catch.
                            int cWidth = width / countOnColumns;
                            for (int i = 0; i < count; i++)
                            {
                                Column column = columns.Item(i);
                                try
                                {
                                    if (i == 0)
                                        column.Width = 20;
                                    else
                                        column.Width = cWidth;
                                }
                                finally
                                {
                                    // Each column wrapper is released inside the loop as soon as
                                    // its width is set.
                                    Memory.ReleaseComObject(column);
                                }
                            }
                        }
                        finally
                        {
                            // Thawed before the wrappers are released. The outer catch also thaws
                            // the form and swallows any exception, including one raised while
                            // fetching the matrix before the freeze.
                            form.Freeze(false);

                            Memory.ReleaseComObject(columns);
                            Memory.ReleaseComObject(matrix);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                        }
                    }
                    catch
                    {
                        // The error is swallowed so a failed width reset never leaves this
                        // handler; the outer finally still releases the form.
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
        /// Reacts after a combo selection. Routing and cost category changes only redraw. A
        /// revision change first reloads the data and rebuilds the routing list, and a calculation
        /// type change first switches the controls. Each path redraws for the routing on the form
        /// and refreshes the original batch size.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                if (itemEvent.ItemUID == "RoutingCmb" || itemEvent.ItemUID == "CostCatCmb")
                {
                    form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            string code = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                            guiManager.UpdateForm(form, code, false);
                            guiManager.RefreshOriginalBatchSize(form);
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
                    form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            // The order matters: the data manager is reloaded for the new revision
                            // and the routing choices are rebuilt. Only then is the routing code
                            // read from the form for the redraw.
                            guiManager.ReloadDataManager(form, "");
                            guiManager.RefreshRoutings(form);
                            string code = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                            guiManager.UpdateForm(form, code, false);
                            guiManager.RefreshOriginalBatchSize(form);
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
                    // Handled only when ItemChanged is set, so reselecting the same calculation
                    // type does nothing.
                    form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);

                        CalculationType calculationType = GetCalculationType(form);
                        // SetControls is static and runs even when no GUI manager is found. It
                        // receives true only for the Dynamic calculation type, which also covers
                        // an empty CalcType value.
                        CostedBillOfMaterialsGuiManager.SetControls(form, calculationType == CalculationType.Dynamic);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            string code = CostedBillOfMaterialsGuiManager.GetRoutingCode(form);
                            guiManager.UpdateForm(form, code, false);
                            guiManager.RefreshOriginalBatchSize(form);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// After the batch size box is validated, its text is parsed and applied. Empty text and
        /// text that does not parse with the invariant culture are ignored. Zero or negative sizes
        /// are raised to 1 and written back. The form is then recalculated with UpdateForm, passing
        /// true and the size.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                if (itemEvent.ItemUID == "BatSizeTbx")
                {
                    form = itemEvent.CurrentForm;
                    DataSource source = form.DataSources;
                    UserDataSources dataSources = source.UserDataSources;
                    UserDataSource item = dataSources.Item("BatchSize");
                    try
                    {
                        // Returning here still runs the finally below, so the data source objects
                        // and the form are released on this path too.
                        if (string.IsNullOrEmpty(item.ValueEx))
                            return;
                        double value = 0;
                        try
                        {
                            // With the invariant culture a dot is the decimal separator whatever
                            // the user's locale, so "2.5" gives 2.5.
                            value = Convert.ToDouble(item.ValueEx, CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            // Unparsable text leaves the box as typed and skips the recalculation.
                            return;
                        }
                        // For example, "0" or "-3" becomes 1, both in the value passed on and in
                        // the BatchSize data source shown to the user.
                        if (value <= 0)
                        {
                            value = 1;
                            item.ValueEx = 1.ToString();
                        }
                        try
                        {
                            form.Freeze(true);
                            CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                            if (guiManager != null)
                            {
                                // Unlike the other redraws, this call passes true and the new size
                                // along with the routing code.
                                guiManager.UpdateForm(form, CostedBillOfMaterialsGuiManager.GetRoutingCode(form), true, value);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(source);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Every hard-coded layout offset in this class goes through here, handing the value with
        /// 10 to FormTools.UpdateByFontSize, so the scaling is set in this one call.
        /// </summary>
        private int UpdByFontSize(int value)
        {
            return FormTools.UpdateByFontSize(value, 10);
        }

        /// <summary>
        /// Re-lays out the form after a resize. The matrix is stretched to the form width, the
        /// bottom buttons are moved under it, and KeepTotalControlsPosition puts the totals area at
        /// fixed positions. Only the matrix width changes; its top and height stay as they are.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item dataMtx = items.Item("DataMtx");
                Item saveBtn = items.Item("1");
                Item cancelBtn = items.Item("2");
                Item bSave = items.Item("SaveBtn");
                Item bRefresh = items.Item("RefreshBtn");
                Item bExpandAll = items.Item("ExpAllBtn");
                Item bCollapseAll = items.Item("ColAllBtn");
                try
                {
                    // The buttons sit a scaled 15 below the matrix bottom, computed from the
                    // matrix height before anything moves.
                    int bTop = dataMtx.Height + dataMtx.Top + UpdByFontSize(15);
                    // The matrix spans the form width less a scaled margin of 32, the same margin
                    // used for the right edge of the Collapse All button.
                    dataMtx.Width = form.Width - UpdByFontSize(32);
                    // The buttons "1" and "2" only get a new top; their left positions are kept.
                    saveBtn.Top = bTop;
                    cancelBtn.Top = bTop;
                    bSave.Top = bTop;
                    bRefresh.Top = bTop;
                    bExpandAll.Top = bTop;
                    bCollapseAll.Top = bTop;
                    // The four custom buttons are right-aligned in a chain, each placed left of
                    // the previous one with a scaled gap of 5, so Collapse All must be set first.
                    // Taking the scaled values as 32 and 5, a form 1000 wide with buttons 80 wide
                    // gives lefts of 888, 803, 718 and 633.
                    bCollapseAll.Left = form.Width - UpdByFontSize(32) - bCollapseAll.Width;
                    bExpandAll.Left = bCollapseAll.Left - UpdByFontSize(5) - bExpandAll.Width;
                    bRefresh.Left = bExpandAll.Left - UpdByFontSize(5) - bRefresh.Width;
                    bSave.Left = bRefresh.Left - UpdByFontSize(5) - bSave.Width;

                    // Called while the items collection is still held; it fetches and releases its
                    // own item wrappers.
                    KeepTotalControlsPosition(items);
                }
                finally
                {
                    Memory.ReleaseComObject(bCollapseAll);
                    Memory.ReleaseComObject(bExpandAll);
                    Memory.ReleaseComObject(bRefresh);
                    Memory.ReleaseComObject(bSave);
                    Memory.ReleaseComObject(cancelBtn);
                    Memory.ReleaseComObject(saveBtn);
                    Memory.ReleaseComObject(dataMtx);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Maps the "CalcType" user data source to a CalculationType. "D" and the empty value give
        /// Dynamic; any other value gives Static.
        /// </summary>
        private CalculationType GetCalculationType(global::SAPbouiCOM.Form form)
        {
            DataSource source = form.DataSources;
            UserDataSources dataSources = source.UserDataSources;
            UserDataSource item = dataSources.Item("CalcType");
            try
            {
                string value = item.ValueEx;
                if (string.IsNullOrEmpty(value))
                    return CalculationType.Dynamic;
                return value == "D" ? CalculationType.Dynamic : CalculationType.Static;
            }
            finally
            {
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(source);
            }
        }

        /// <summary>
        /// Places the option and totals controls at fixed scaled left positions that do not depend
        /// on the form width, so a resize leaves this area where it is horizontally; tops are not
        /// changed. The option and calculation type labels go at 305, the combo at 495 and the
        /// checkboxes at 600. The total labels go at 645, the total boxes at 820, the second boxes
        /// at 895 and the symbol labels at 947.
        /// </summary>
        private void KeepTotalControlsPosition(global::SAPbouiCOM.Items items)
        {
            global::SAPbouiCOM.Item TcMatLbl = items.Item("TcMatLbl");
            global::SAPbouiCOM.Item TcMatTbx = items.Item("TcMatTbx");
            global::SAPbouiCOM.Item TcMPrTbx = items.Item("TcMPrTbx");
            global::SAPbouiCOM.Item Sym1Lbl = items.Item("Sym1Lbl");
            global::SAPbouiCOM.Item TcResLbl = items.Item("TcResLbl");
            global::SAPbouiCOM.Item TcResTbx = items.Item("TcResTbx");
            global::SAPbouiCOM.Item TcRPrTbx = items.Item("TcRPrTbx");
            global::SAPbouiCOM.Item Sym2Lbl = items.Item("Sym2Lbl");
            global::SAPbouiCOM.Item TcFixLbl = items.Item("TcFixLbl");
            global::SAPbouiCOM.Item TcFixTbx = items.Item("TcFixTbx");
            global::SAPbouiCOM.Item TcFPrTbx = items.Item("TcFPrTbx");
            global::SAPbouiCOM.Item Sym3Lbl = items.Item("Sym3Lbl");
            global::SAPbouiCOM.Item TcVarLbl = items.Item("TcVarLbl");
            global::SAPbouiCOM.Item TcVarTbx = items.Item("TcVarTbx");
            global::SAPbouiCOM.Item TcVPrTbx = items.Item("TcVPrTbx");
            global::SAPbouiCOM.Item Sym4Lbl = items.Item("Sym4Lbl");
            global::SAPbouiCOM.Item TcTotLbl = items.Item("TcTotLbl");
            global::SAPbouiCOM.Item TcTotTbx = items.Item("TcTotTbx");
            global::SAPbouiCOM.Item OrgBSizLbl = items.Item("OrgBSizLbl");
            global::SAPbouiCOM.Item OrgBSizTbx = items.Item("OrgBSizTbx");

            global::SAPbouiCOM.Item UseRealLbl = items.Item("UseRealLbl");
            global::SAPbouiCOM.Item UseRealCbx = items.Item("UseRealCbx");
            global::SAPbouiCOM.Item UseOCPCLbl = items.Item("UseOCPCLbl");
            global::SAPbouiCOM.Item UseOCPCCbx = items.Item("UseOCPCCbx");
            global::SAPbouiCOM.Item UseOSCCLbl = items.Item("UseOSCCLbl");
            global::SAPbouiCOM.Item UseOSCCCbx = items.Item("UseOSCCCbx");

            global::SAPbouiCOM.Item ClcTypeLbl = items.Item("ClcTypeLbl");
            global::SAPbouiCOM.Item ClcTypeCmb = items.Item("ClcTypeCmb");

            try
            {
                ClcTypeLbl.Left = UpdByFontSize(305);
                ClcTypeCmb.Left = UpdByFontSize(495);
                UseRealLbl.Left = UpdByFontSize(305);
                UseRealCbx.Left = UpdByFontSize(600);
                UseOCPCLbl.Left = UpdByFontSize(305);
                UseOCPCCbx.Left = UpdByFontSize(600);
                UseOSCCLbl.Left = UpdByFontSize(305);
                UseOSCCCbx.Left = UpdByFontSize(600);
                TcMatLbl.Left = UpdByFontSize(645);
                TcResLbl.Left = UpdByFontSize(645);
                TcFixLbl.Left = UpdByFontSize(645);
                TcVarLbl.Left = UpdByFontSize(645);
                TcTotLbl.Left = UpdByFontSize(645);
                OrgBSizLbl.Left = UpdByFontSize(645);
                TcMatTbx.Left = UpdByFontSize(820);
                TcResTbx.Left = UpdByFontSize(820);
                TcFixTbx.Left = UpdByFontSize(820);
                TcVarTbx.Left = UpdByFontSize(820);
                TcTotTbx.Left = UpdByFontSize(820);
                // The total and original batch size rows have no box in the 895 column.
                OrgBSizTbx.Left = UpdByFontSize(820);
                TcMPrTbx.Left = UpdByFontSize(895);
                TcRPrTbx.Left = UpdByFontSize(895);
                TcFPrTbx.Left = UpdByFontSize(895);
                TcVPrTbx.Left = UpdByFontSize(895);
                Sym1Lbl.Left = UpdByFontSize(947);
                Sym2Lbl.Left = UpdByFontSize(947);
                Sym3Lbl.Left = UpdByFontSize(947);
                Sym4Lbl.Left = UpdByFontSize(947);
            }
            finally
            {
                // Every item fetched above is released here, roughly in reverse order of fetching.
                Memory.ReleaseComObject(ClcTypeLbl);
                Memory.ReleaseComObject(ClcTypeCmb);
                Memory.ReleaseComObject(UseOSCCCbx);
                Memory.ReleaseComObject(UseOSCCLbl);
                Memory.ReleaseComObject(UseOCPCCbx);
                Memory.ReleaseComObject(UseOCPCLbl);
                Memory.ReleaseComObject(UseRealCbx);
                Memory.ReleaseComObject(UseRealLbl);
                Memory.ReleaseComObject(OrgBSizTbx);
                Memory.ReleaseComObject(OrgBSizLbl);
                Memory.ReleaseComObject(TcTotTbx);
                Memory.ReleaseComObject(TcTotLbl);
                Memory.ReleaseComObject(Sym4Lbl);
                Memory.ReleaseComObject(TcVPrTbx);
                Memory.ReleaseComObject(TcVarTbx);
                Memory.ReleaseComObject(TcVarLbl);
                Memory.ReleaseComObject(Sym3Lbl);
                Memory.ReleaseComObject(TcFPrTbx);
                Memory.ReleaseComObject(TcFixTbx);
                Memory.ReleaseComObject(TcFixLbl);
                Memory.ReleaseComObject(Sym2Lbl);
                Memory.ReleaseComObject(TcRPrTbx);
                Memory.ReleaseComObject(TcResTbx);
                Memory.ReleaseComObject(TcResLbl);
                Memory.ReleaseComObject(Sym1Lbl);
                Memory.ReleaseComObject(TcMPrTbx);
                Memory.ReleaseComObject(TcMatTbx);
                Memory.ReleaseComObject(TcMatLbl);
            }
        }

        /// <summary>
        /// Runs after the form has closed and disposes the GUI manager kept for this FormUID, the
        /// one the other handlers look up with GetInstance.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CostedBillOfMaterialsGuiManager.DisposeInstance(FormUID);
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_CstdBlMts" are handled, which matches the EnableEvent
        /// attribute on this class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CstdBlMts";
        }

        /// <summary>
        /// Returns the raw "CstCatCode" value; the link handler turns an empty result into "000".
        /// </summary>
        private string GetCostCategoryCode(global::SAPbouiCOM.Form form)
        {
            DataSource source = form.DataSources;
            UserDataSources dataSources = source.UserDataSources;
            UserDataSource item = dataSources.Item("CstCatCode");
            try
            {
                return item.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(source);
            }
        }

        /// <summary>
        /// Reads the ItemCode column at 0-based row rowNo of the "DataDt" table and returns it
        /// unchanged.
        /// </summary>
        private string GetCode(global::SAPbouiCOM.Form form, int rowNo)
        {
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            global::SAPbouiCOM.DataTable dataTable = tables.Item("DataDt");
            try
            {
                return dataTable.GetValue("ItemCode", rowNo).ToString();
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }

        /// <summary>
        /// Returns "" for a row without an item code; otherwise the row's item code is passed to
        /// BillOfMaterialsExtractor.GetOperationCode.
        /// </summary>
        private String GetOperationCode(global::SAPbouiCOM.Form form, int rowNo)
        {
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            global::SAPbouiCOM.DataTable dataTable = tables.Item("DataDt");
            try
            {
                string resultObj = dataTable.GetValue("ItemCode", rowNo).ToString();
                if (string.IsNullOrEmpty(resultObj))
                    return "";
                return BillOfMaterialsExtractor.GetOperationCode("", resultObj);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }

        /// <summary>
        /// Follows the same steps as GetOperationCode but resolves a resource code.
        /// </summary>
        private String GetResourceCode(global::SAPbouiCOM.Form form, int rowNo)
        {
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            global::SAPbouiCOM.DataTable dataTable = tables.Item("DataDt");
            try
            {
                string resultObj = dataTable.GetValue("ItemCode", rowNo).ToString();
                if (string.IsNullOrEmpty(resultObj))
                    return "";
                return BillOfMaterialsExtractor.GetResourceCode("", resultObj);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }

        /// <summary>
        /// Resolves a routing code from the row's item code. It differs from the static
        /// CostedBillOfMaterialsGuiManager.GetRoutingCode(form) used for redraws, which takes only
        /// the form.
        /// </summary>
        private string GetRoutingCode(global::SAPbouiCOM.Form form, int rowNo)
        {
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            global::SAPbouiCOM.DataTable dataTable = tables.Item("DataDt");
            try
            {
                string itemCode = dataTable.GetValue("ItemCode", rowNo).ToString();
                if (string.IsNullOrEmpty(itemCode))
                    return "";
                return BillOfMaterialsExtractor.GetRoutingCode("", itemCode);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }

        /// <summary>
        /// Needs both the item code and the revision code of the row. If either is empty, it
        /// returns "" without calling the extractor.
        /// </summary>
        private string GetBillOfMaterialsCode(global::SAPbouiCOM.Form form, int rowNo)
        {
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            global::SAPbouiCOM.DataTable dataTable = tables.Item("DataDt");
            try
            {
                string ItemCode = dataTable.GetValue("ItemCode", rowNo).ToString();
                string RevCode = dataTable.GetValue("RevCode", rowNo).ToString();
                if (string.IsNullOrEmpty(ItemCode) || string.IsNullOrEmpty(RevCode))
                    return "";
                return BillOfMaterialsExtractor.GetCode("", ItemCode, RevCode);
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }

        /// <summary>
        /// A cast from string compiles only through an explicit conversion that ItemType defines,
        /// so that conversion turns the "Type" column text into the ItemType.
        /// </summary>
        private ItemType GetType(global::SAPbouiCOM.Form form, int rowNo)
        {
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            global::SAPbouiCOM.DataTable dataTable = tables.Item("DataDt");
            try
            {
                return (ItemType)dataTable.GetValue("Type", rowNo).ToString();
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }

        #endregion
    }
}
