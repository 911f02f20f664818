/*
 * Handles the item events of the SAP Business One form of type "DORBEFEN_CstdBlMts", a costed bill
 * of materials report. Link presses open related master data or a nested report, the buttons
 * expand, collapse, save or recalculate, and checkbox, combo box and batch size changes
 * recalculate through RunCostingCalc. Each form's state lives in a CostedBillOfMaterialsGuiManager
 * that is looked up by FormUID and disposed when the form closes. RunCostingCalc either runs a
 * static roll-up and reloads the form, or computes a dynamic single roll-up, exports it to XML,
 * loads it into the "DataDt" data table and the "DataMtx" matrix, and keeps the result on the
 * manager. The TempIsNewCosting flag, set by that dynamic path and cleared on every combo
 * selection, decides whether expand and collapse work on the stored rolled report or through the
 * manager's own methods.
 */
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterials
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Costing.New;
    using CylaLia.ProcessForce.API.Costing.New.Export;
    using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
    using CylaLia.ProcessForce.API.Queries;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
    using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings;
    using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.NewCosting;

    using global::SAPbouiCOM;
    using global::CylaLia.Core.UI.Tools;

    /// <summary>
    /// The form type string here must match the one HandleEvent compares against, so change both
    /// together.
    /// </summary>
    [EnableEvent("DORBEFEN_CstdBlMts")]
    class CostedBillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the column settings from the form and persists them before the form goes away. The
        /// form is released in finally even if Save throws.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                var sett = new ColumnSettingsManager();
                sett.RetrieveFromForm(form);
                sett.Save();
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the link arrow of the ItemCode column in DataMtx is handled. Link presses
            // anywhere else keep their default behaviour.
            if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ItemCode")
            {
                // Matrix rows count from 1 and DataDt rows from 0, so every lookup below passes
                // itemEvent.Row - 1. Matrix row 1 reads data table row 0.
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The row's Type decides what the link opens. Final and semi goods open
                    // another costed BOM report. Raw materials, coproducts and scrap open the
                    // standard item master. Operations, resources and routings open their own
                    // master data.
                    ItemType itemType = GetType(form, itemEvent.Row - 1);
                    if (itemType == ItemType.FinalGood || itemType == ItemType.SemiGood)
                    {
                        // Bubbling is cancelled before the code is checked, so a row with an empty
                        // code makes the link do nothing at all instead of falling back to the
                        // default behaviour.
                        SetBubbleEvent(false);
                        // GetBillOfMaterialsCode returns an empty string when either ItemCode or
                        // RevCode of the row is empty, which the check below turns into a silent
                        // return.
                        string itemCode = GetBillOfMaterialsCode(form, itemEvent.Row - 1);
                        string costCategory = GetCostCategoryCode(form);

                        if (string.IsNullOrEmpty(itemCode))
                        {
                            return;
                        }

                        // The nested report gets the cost category currently selected on this
                        // form, or "000" when none is set, and builds its own form through
                        // InitializeForm.
                        new CostedBillOfMaterialsGuiManager(string.Empty, itemCode, string.IsNullOrEmpty(costCategory) ? "000" : costCategory).InitializeForm();
                    }

                    if (itemType == ItemType.RawMaterial || itemType == ItemType.Coproduct || itemType == ItemType.Scrap)
                    {
                        SetBubbleEvent(false);
                        // Unlike the final and semi good branch, only the row's ItemCode is needed
                        // here and the revision is ignored.
                        string itemCode = GetCode(form, itemEvent.Row - 1);

                        if (string.IsNullOrEmpty(itemCode))
                        {
                            return;
                        }

                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "4", itemCode);
                    }

                    if (itemType == ItemType.Operation || itemType == ItemType.Resource || itemType == ItemType.Routing)
                    {
                        SetBubbleEvent(false);
                        // The clicked row's own operation, resource or routing opens.
                        string rowCode = GetCode(form, itemEvent.Row - 1);
                        // The row's code is translated into an operation, resource or routing code
                        // by the extractor that matches the row type. An empty result means
                        // nothing is opened.
                        string code = itemType == ItemType.Operation ? BillOfMaterialsExtractor.GetOperationCode(string.Empty, rowCode) : itemType == ItemType.Resource ? BillOfMaterialsExtractor.GetResourceCode(string.Empty, rowCode) : BillOfMaterialsExtractor.GetRoutingCode(string.Empty, rowCode);
                        if (string.IsNullOrEmpty(code))
                            return;
                        // The master data form type is chosen by the same three-way row type test
                        // used for the code above, so the code and the form always match.
                        FormOpener.OpenMasterDataForm(itemType == ItemType.Operation ? "DORBEFEN_14" : itemType == ItemType.Resource ? "DORBEFEN_12" : "DORBEFEN_13", code);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Each press first refreshes the column settings from the form, even for items not handled
        /// below. It then dispatches on the item UID, and every handled branch cancels bubbling and
        /// returns.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                ColumnSettingsManager sett = new ColumnSettingsManager();
                sett.RetrieveFromForm(form);
                sett.RefreshColumns();

                if (itemEvent.ItemUID == "RevCodeLnk")
                {
                    SetBubbleEvent(false);
                    // GetInstance can return null for a form UID with no registered manager, and
                    // every branch in this method checks for that.
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (guiManager == null)
                        return;
                    // The revision link looks up the item details code for the manager's item code
                    // and opens that record in the item master data form.
                    string itemUID = CostedBillOfMaterialsDataManager.GetItemDetailsCode(string.Empty, guiManager.ItemCode);
                    if (string.IsNullOrEmpty(itemUID))
                        return;
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", itemUID, ObjectTypes.ItemMasterData, false);
                    return;
                }

                if (itemEvent.ItemUID == "CostCatLnk")
                {
                    SetBubbleEvent(false);
                    // Only opens the cost category form. The current selection on this form is not
                    // passed to it.
                    FormDispatcher.Dispatch("DORBEFEN_CCCT").LoadForm();
                    return;
                }

                if (itemEvent.ItemUID == "ItmCodeLnk")
                {
                    SetBubbleEvent(false);
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (guiManager == null)
                        return;
                    if (string.IsNullOrEmpty( guiManager.ItemCode))
                        return;
                    if (string.IsNullOrEmpty(guiManager.RevisionCode))
                        return;
                    // Both the item code and the revision code must be set. If either is empty the
                    // press does nothing.
                    FormOpener.OpenBillOfMaterials(guiManager.ItemCode, guiManager.RevisionCode, false);
                    return;
                }

                if (itemEvent.ItemUID == "RoutingLnk")
                {
                    SetBubbleEvent(false);
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (guiManager == null)
                        return;
                    // The routing link resolves the code of the selected bill of materials from
                    // the item and revision, then opens that record.
                    string bomUID = CostedBillOfMaterialsDataManager.GetSelectedBillOfMaterialsCode(string.Empty, guiManager.ItemCode, guiManager.RevisionCode);
                    if (string.IsNullOrEmpty(bomUID))
                        return;
                    FormOpener.OpenMasterDataForm("DORBEFEN_81", bomUID, ObjectTypes.BillOfMaterials, false);
                    return;
                }
                

                if (itemEvent.ItemUID == "ExpAllBtn")
                {
                    try
                    {
                        // Freezing stops redraws while the matrix is rebuilt. The finally below
                        // unfreezes on every exit, including exceptions.
                        form.Freeze(true);
                        SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            // TempIsNewCosting is true only after a dynamic calculation has stored
                            // CostingData. On that path, expanding marks every rolled row as not
                            // collapsed and re-exports the whole report.
                            if (TempIsNewCosting)
                            {
                                foreach (ICostRolledRow row in guiManager.CostingData.RolledReport.Rows)
                                    row.Collapsed = false;

                                var exporter = new SAPUIExporter();

                                var result = exporter.ExportReport(guiManager.CostingData, new SAPUIExportedParameters());

                                // dxs_DataOnly loads rows only, so the DataDt columns must already
                                // exist, as InitializeDataTableColumns in RunCostingCalc builds
                                // them.
                                form.DataSources.DataTables.Item("DataDt").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, result.ToString(SaveOptions.None));
                                ((Matrix)form.Items.Item("DataMtx").Specific).LoadFromDataSourceEx();

                                // Colours, sizes and saved column settings are applied again after
                                // each reload of the matrix.
                                guiManager.ColorAndResizeMatrixNew(true, form);
                                guiManager.LoadColumnSettings(form);
                            }
                            else
                            {
                                // With no stored dynamic result, expanding is left to the
                                // manager's own matrix logic.
                                guiManager.ExpandAll(form);
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    return;
                }
                

                if (itemEvent.ItemUID == "SaveBtn")
                {
                    try
                    {
                        form.Freeze(true);
                        SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            // Any exception from Save is caught here, shown on the status bar and
                            // registered with the exception handler, so the form stays open and is
                            // unfrozen in finally.
                            guiManager.Save(form);
                            StatusBarTools.DisplayMessage("CostedBillOfMaterials_DataHasBeenSavedInTheReportDatabaseTable");
                        }
                    }
                    catch (Exception exception)
                    {
                        StatusBarTools.DisplayErrorMessage("CostedBillOfMaterials_AnErrorOccuredWhileDataWasSaving", exception.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, showMessageInStatusBar: true , ex: exception);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    return;
                }
               
                // Mirrors ExpAllBtn, but sets Collapsed to true on every rolled row, or calls
                // CollapseAll on the manager's path.
                if (itemEvent.ItemUID == "ColAllBtn")
                {
                    try
                    {
                        form.Freeze(true);
                        SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            if (TempIsNewCosting)
                            {
                                foreach (ICostRolledRow row in guiManager.CostingData.RolledReport.Rows)
                                    row.Collapsed = true;

                                var exporter = new SAPUIExporter();

                                var result = exporter.ExportReport(guiManager.CostingData, new SAPUIExportedParameters());

                                form.DataSources.DataTables.Item("DataDt").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, result.ToString(SaveOptions.None));
                                ((Matrix)form.Items.Item("DataMtx").Specific).LoadFromDataSourceEx();

                                guiManager.ColorAndResizeMatrixNew(true, form);
                                guiManager.LoadColumnSettings(form);

                            }
                            else
                            {
                                guiManager.CollapseAll(form);
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    return;
                }

                if (itemEvent.ItemUID == "RefreshBtn")
                {
                    try
                    {
                        form.Freeze(true);
                        SetBubbleEvent(false);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);

                        // Recalculates with the default refreshOriginalBatchSize of true, so the
                        // original batch size is refreshed before the calculation.
                        RunCostingCalc(itemEvent.CurrentForm, guiManager, FormUID);

                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    

                    return;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Recalculates the report for the current settings of the form. The static path runs a
        /// roll-up only when no ITC7 records exist yet, then refreshes the form through the
        /// manager. The dynamic path computes one roll-up and loads it straight into DataDt and
        /// DataMtx.
        /// </summary>
        private void RunCostingCalc(Form currentForm, CostedBillOfMaterialsGuiManager manager, string formUID, bool refreshOriginalBatchSize=true)
        {
            // Nothing is calculated unless the data layer reports Enabled. Otherwise a translated
            // message is shown and the form keeps its current data.
            if (DataLayer.GetLayerState(string.Empty) != DataLayerState.Enabled)
            {
                ConnectionHolder.Application.StatusBar.SetSystemMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DataLayerDisabled"));
                return;
            }

            manager.Form = currentForm;
            // OnValidateAfter passes false so a batch size change skips this first refresh. Every
            // other caller uses the default of true.
            if (refreshOriginalBatchSize)
            {
                manager.RefreshOriginalBatchSize(currentForm);
            }
            

            // GetCalculationType returns Static only for a non-empty CalcType value other than
            // "D". For example "S" gives Static, while "" or "D" gives Dynamic.
            if (GetCalculationType(currentForm) == CalculationType.Static)
            {
                string costCatCode = manager.GetSelectedCostCategoryCode();
                // The roll-up is skipped when ITC7 records already exist for this item, revision
                // and cost category, and the form is updated straight away.
                if (!IfITC7Exist(manager.ItemCode, manager.RevisionCode, costCatCode))
                {
                    var roll = new RollUpManager();
                    // The parameters limit the roll-up to one item (ItemCodeFrom equals
                    // ItemCodeTo), its selected revision, the single selected cost category and
                    // every warehouse returned for the item. Coproduct and scrap own costs and the
                    // finished good batch size are turned off.
                    var parameter = new RollUpParameters()
                    {
                        CostCategories = new List<string>() { (costCatCode) },
                        Warehouses = CostedBillOfMaterialsDataManager.GetWarehouses(string.Empty, manager.ItemCode).Keys.ToList(),
                        OverStructure = false,
                        ItemCodeFrom = manager.ItemCode,
                        ItemCodeTo = manager.ItemCode,
                        Revision = manager.RevisionCode,
                        UseCoproductOwnCost = false,
                        UseScrapOwnCost = false,
                        UseFGBatchSize = false
                    };

                    roll.Configure(parameter);
                    // The roll-up results go through CostingDataExporter before Run. The form
                    // reads them afterwards through UpdateForm.
                    roll.WithExport<CostingDataExporter>();
                    roll.Run();
                }
                // The routing code is read back from the form. The original batch size is
                // refreshed after the update here, whatever refreshOriginalBatchSize was.
                manager.UpdateForm(currentForm, CostedBillOfMaterialsGuiManager.GetRoutingCode(currentForm), false);
                manager.RefreshOriginalBatchSize(currentForm);

            }
            else
            {
                
                // A dynamic calculation switches later expand, collapse and row clicks to the
                // rolled-report path once its result is stored. OnComboSelectAfter clears this flag
                // again before it recalculates.
                TempIsNewCosting = false;


                // The dynamic path does not look for existing ITC7 records. It always calculates
                // afresh from the settings on the form.
                var roll = new RollUpManager();

                var scrapEntryRetriver = new SingleRollupEntryRetriver();
                // The roll-up configuration is read from the current form's controls. It is also
                // used below to write the header totals back.
                var config = scrapEntryRetriver.GetSettngs(currentForm);

                var singleCostingResult = roll.CalculateSingle(config);

                var exporter = new SAPUIExporter();

                var result = exporter.ExportReport(singleCostingResult, new SAPUIExportedParameters());
                // The matrix needs one level column more than the deepest row. If the deepest row
                // has U_LineLevel 3, DepthLevel becomes 4.
                manager.DepthLevel = singleCostingResult.RolledReport.Rows.Max(p => p.U_LineLevel) + 1;
                // Data table and matrix columns are rebuilt for the new depth before the data-only
                // XML is loaded, because that load brings no column definitions.
                manager.InitializeDataTableColumns();
                manager.InitializeMatrixColumns(true);
                manager.Resize();

                currentForm.DataSources.DataTables.Item("DataDt").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, result.ToString(SaveOptions.None));
                ((Matrix)currentForm.Items.Item("DataMtx").Specific).LoadFromDataSourceEx();

                // The result is stored, and the flag set, only after the load has succeeded. If
                // the export or the load throws, TempIsNewCosting stays false as set above.
                manager.CostingData = singleCostingResult;
                TempIsNewCosting = true;

                manager.ColorAndResizeMatrixNew(true, currentForm);
                manager.LoadColumnSettings(currentForm);

                // The header shows the rolled report's total cost and batch size.
                scrapEntryRetriver.SetHeaderResult(currentForm, singleCostingResult.RolledReport.Cost, singleCostingResult.RolledReport.BatchSize);
            }
            
        }

        /// <summary>
        /// Returns true when the ITC7 query returns at least one record for the item, revision and
        /// cost category. The recordset is disposed by the using block.
        /// </summary>
        private bool IfITC7Exist(string itemCode, string revisionCode, string costCategory)
        {
            using (CTRecordset recordset = Query.CostingQueries.GetITC7Records(string.Empty, itemCode, revisionCode, costCategory))
            {
                return recordset.RecordCount > 0;
            }
        }

        /// <summary>
        /// Each of the four checkboxes triggers a full recalculation after the press, when the box
        /// already shows its new state. Presses on other items are ignored.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is fetched only inside a matching branch, so presses on other items create
            // no COM object to release.
            Form form;

            if (itemEvent.ItemUID == "UseRealCbx")
            {
                form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);

                    if (guiManager != null)
                    {
                        RunCostingCalc(itemEvent.CurrentForm, guiManager, FormUID);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

                return;
            }

            if (itemEvent.ItemUID == "UseFGBSCbx")
            {
                form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                    if (guiManager != null)
                    {
                        RunCostingCalc(itemEvent.CurrentForm, guiManager, FormUID);
                    }

                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
                return;
            }

            if (itemEvent.ItemUID == "UseOCPCCbx")
            {
                form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);

                    if (guiManager != null)
                    {
                        RunCostingCalc(itemEvent.CurrentForm, guiManager, FormUID);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
                return;
            }

            if (itemEvent.ItemUID == "UseOSCCCbx")
            {
                form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);

                    if (guiManager != null)
                    {
                        RunCostingCalc(itemEvent.CurrentForm, guiManager, FormUID);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
                return;
            }
        }

        /// <summary>
        /// Clears TempIsNewCosting for every combo selection, including combos not handled below.
        /// Until a dynamic recalculation stores new data, expand and collapse go through the
        /// manager's own methods.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            TempIsNewCosting = false;
            switch (itemEvent.ItemUID)
            {
                case "RoutingCmb":
                case "CostCatCmb":
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            // A cost category change stores the new code on the manager and
                            // rebuilds the routing list before recalculating. A routing change
                            // recalculates straight away.
                            if (itemEvent.ItemUID == "CostCatCmb")
                            {
                                string costCatCode = GetCostCategoryCode(form);
                                guiManager.SetCostCategory(costCatCode);
                                guiManager.InitializeRoutings(form);
                            }

                            RunCostingCalc(itemEvent.CurrentForm, guiManager, FormUID);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                    break;
                case "RevCodeCmb":
                    Form form2 = itemEvent.CurrentForm;
                    try
                    {
                        form2.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            // A revision change rebuilds the routings, reloads the manager's data
                            // and refreshes the routings, in that order, before recalculating. It
                            // then refreshes the original batch size once more.
                            guiManager.InitializeRoutings(form2);
                            guiManager.ReloadDataManager(form2, string.Empty);
                            guiManager.RefreshRoutings(form2);
                            RunCostingCalc(itemEvent.CurrentForm, guiManager, FormUID);
                            guiManager.RefreshOriginalBatchSize(form2);
                        }
                    }
                    finally
                    {
                        form2.Freeze(false);
                        Memory.ReleaseComObject(form2);
                    }
                    break;
                case "ClcTypeCmb":
                    Form form3 = itemEvent.CurrentForm;
                    try
                    {
                        form3.Freeze(true);
                        CalculationType calculationType = GetCalculationType(form3);
                        // The controls are switched for dynamic or static mode even when no
                        // manager is found. The recalculation then runs only if a manager exists.
                        CostedBillOfMaterialsGuiManager.SetControls(form3, calculationType == CalculationType.Dynamic);
                        CostedBillOfMaterialsGuiManager guiManager;
                        guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            guiManager.InitializeRoutings(form3);
                            RunCostingCalc(itemEvent.CurrentForm, guiManager, FormUID);
                        }
                    }
                    finally
                    {
                        form3.Freeze(false);
                        Memory.ReleaseComObject(form3);
                    }
                    break;
            }
        }

        /// <summary>
        /// Every click refreshes the column settings first. Clicks on a level cell of DataMtx
        /// toggle that node, and clicks on Sym4Lbl spread out the column widths.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                var sett = new ColumnSettingsManager();
                sett.RetrieveFromForm(form);
                sett.RefreshColumns();

                // Row -1 is skipped, and only columns whose UID starts with "Level" toggle a node.
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.Row != -1 && itemEvent.ColUID.StartsWith("Level"))
                {
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            if (TempIsNewCosting)
                            {
                                // On the dynamic path the clicked node is toggled in the stored
                                // report and the whole report is exported and reloaded. Otherwise
                                // the manager collapses the row on the matrix itself.
                                guiManager.ExpandCollapseNew(form, itemEvent.Row - 1);

                                var exporter = new SAPUIExporter();

                                var result = exporter.ExportReport(guiManager.CostingData, new SAPUIExportedParameters());

                                form.DataSources.DataTables.Item("DataDt").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, result.ToString(SaveOptions.None));
                                ((Matrix)form.Items.Item("DataMtx").Specific).LoadFromDataSourceEx();

                                guiManager.ColorAndResizeMatrixNew(true, form);
                                guiManager.LoadColumnSettings(form);
                            }
                            else
                            {
                                guiManager.Collapse(form, itemEvent.Row - 1);
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Clicking Sym4Lbl sets the first column to 20 and every other column to (matrix
                // width - 20) / (column count - 5). For example, width 1020 and 25 columns give
                // 1000 / 20 = 50 per column.
                if (itemEvent.ItemUID == "Sym4Lbl")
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
                            int NewWidth = item.Width - 20;
                            int count = columns.Count;
                            int num = count - 5;
                            // Integer division drops the remainder. With exactly five columns it
                            // divides by zero, and the outer catch then swallows the exception.
                            int num2 = NewWidth / num;
                            for (int i = 0; i < count; i++)
                            {
                                Column column = columns.Item(i);
                                try
                                {
                                    if (i == 0)
                                    {
                                        column.Width = 20;
                                    }
                                    else
                                    {
                                        column.Width = num2;
                                    }
                                }
                                finally
                                {
                                    // Each column wrapper is released within its own iteration, so
                                    // none are left over when a width assignment throws.
                                    Memory.ReleaseComObject(column);
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(columns);
                            Memory.ReleaseComObject(matrix);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                        }
                    }
                    catch
                    {
                        // Any failure is swallowed here after unfreezing, so the click shows no
                        // error and the widths may be only partly set.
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
        /// Validates the BatchSize user data source when BatSizeTbx loses focus, then recalculates.
        /// An empty or unparsable value returns without recalculating. Parsing uses the invariant
        /// culture, so the decimal separator is a point.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "BatSizeTbx")
            {
                Form form = itemEvent.CurrentForm;
                DataSource dataSources = form.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource userDataSource = userDataSources.Item("BatchSize");
                try
                {
                    if (string.IsNullOrEmpty(userDataSource.ValueEx))
                    {
                        return;
                    }
                    double result = 0.0;
                    try
                    {
                        result = Convert.ToDouble(userDataSource.ValueEx, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        return;
                    }
                    // Zero or negative sizes are replaced by 1, and the 1 is written back so the
                    // field shows it. For example, -3 becomes 1.
                    if (result <= 0.0)
                    {
                        result = 1.0;
                        userDataSource.ValueEx = 1.ToString();
                    }
                    try
                    {
                        form.Freeze(true);
                        CostedBillOfMaterialsGuiManager guiManager = CostedBillOfMaterialsGuiManager.GetInstance(FormUID);
                        if (guiManager != null)
                        {
                            // false skips the first original batch size refresh in RunCostingCalc,
                            // so that refresh does not run before the calculation that uses the
                            // value just entered.
                            RunCostingCalc(itemEvent.CurrentForm, guiManager, FormUID, false);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Scales a pixel value for the current font size through FormTools, always passing the
        /// fixed second argument 10.
        /// </summary>
        private int UpdByFontSize(int value)
        {
            return FormTools.UpdateByFontSize(value, 10);
        }

        /// <summary>
        /// Fits the matrix to the form width and lays out a row of buttons below it. If
        /// UpdByFontSize returned its input unchanged, a 1000 wide form with an 80 wide ColAllBtn
        /// would give ColAllBtn Left 888, and an 80 wide ExpAllBtn would follow at 888 - 5 - 80 =
        /// 803.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Item item2 = items.Item("1");
            Item item3 = items.Item("2");
            Item item4 = items.Item("SaveBtn");
            Item item5 = items.Item("RefreshBtn");
            Item item6 = items.Item("ExpAllBtn");
            Item item7 = items.Item("ColAllBtn");
            try
            {
                // The button row sits a scaled 15 below the matrix's bottom edge. The matrix
                // height and top are not changed here, only its width.
                int num = item.Height + item.Top + UpdByFontSize(15);
                item.Width = form.Width - UpdByFontSize(32);
                item2.Top = num;
                item3.Top = num;
                item4.Top = num;
                item5.Top = num;
                item6.Top = num;
                item7.Top = num;
                // ColAllBtn is right-aligned at the matrix's right edge. RefreshBtn, ExpAllBtn and
                // SaveBtn are chained leftwards from it with a scaled gap of 5, so this order of
                // assignments matters.
                item7.Left = form.Width - UpdByFontSize(32) - item7.Width;
                item6.Left = item7.Left - UpdByFontSize(5) - item6.Width;
                item5.Left = item6.Left - UpdByFontSize(5) - item5.Width;
                item4.Left = item5.Left - UpdByFontSize(5) - item4.Width;
                // The totals and option controls keep fixed scaled positions that do not depend on
                // the form width.
                KeepTotalControlsPosition(items);
            }
            finally
            {
                Memory.ReleaseComObject(item7);
                Memory.ReleaseComObject(item6);
                Memory.ReleaseComObject(item5);
                Memory.ReleaseComObject(item4);
                Memory.ReleaseComObject(item3);
                Memory.ReleaseComObject(item2);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reads the CalcType user data source. An empty value or "D" gives Dynamic, and any other
        /// value gives Static.
        /// </summary>
        private CalculationType GetCalculationType(Form form)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("CalcType");
            try
            {
                string valueEx = userDataSource.ValueEx;
                if (string.IsNullOrEmpty(valueEx))
                {
                    return CalculationType.Dynamic;
                }
                return (valueEx == "D") ? CalculationType.Dynamic : CalculationType.Static;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Places the option and totals controls at fixed scaled Left positions, arranged as
        /// columns. Labels sit at 305 and their checkboxes or combo box at 600 or 495. Total labels
        /// sit at 645, amount boxes at 820, the second boxes at 895 and symbol labels at 947. Top
        /// values are not touched.
        /// </summary>
        private void KeepTotalControlsPosition(Items items)
        {
            Item item = items.Item("TcMatLbl");
            Item item2 = items.Item("TcMatTbx");
            Item item3 = items.Item("TcMPrTbx");
            Item item4 = items.Item("Sym1Lbl");
            Item item5 = items.Item("TcResLbl");
            Item item6 = items.Item("TcResTbx");
            Item item7 = items.Item("TcRPrTbx");
            Item item8 = items.Item("Sym2Lbl");
            Item item9 = items.Item("TcFixLbl");
            Item item10 = items.Item("TcFixTbx");
            Item item11 = items.Item("TcFPrTbx");
            Item item12 = items.Item("Sym3Lbl");
            Item item13 = items.Item("TcVarLbl");
            Item item14 = items.Item("TcVarTbx");
            Item item15 = items.Item("TcVPrTbx");
            Item item16 = items.Item("Sym4Lbl");
            Item item17 = items.Item("TcTotLbl");
            Item item18 = items.Item("TcTotTbx");
            Item item19 = items.Item("OrgBSizLbl");
            Item item20 = items.Item("OrgBSizTbx");
            Item item21 = items.Item("UseRealLbl");
            Item item22 = items.Item("UseRealCbx");
            Item item23 = items.Item("UseOCPCLbl");
            Item item24 = items.Item("UseOCPCCbx");
            Item item25 = items.Item("UseOSCCLbl");
            Item item26 = items.Item("UseOSCCCbx");
            Item item27 = items.Item("ClcTypeLbl");
            Item item28 = items.Item("ClcTypeCmb");
            try
            {
                item27.Left = UpdByFontSize(305);
                item28.Left = UpdByFontSize(495);
                item21.Left = UpdByFontSize(305);
                item22.Left = UpdByFontSize(600);
                item23.Left = UpdByFontSize(305);
                item24.Left = UpdByFontSize(600);
                item25.Left = UpdByFontSize(305);
                item26.Left = UpdByFontSize(600);
                item.Left = UpdByFontSize(645);
                item5.Left = UpdByFontSize(645);
                item9.Left = UpdByFontSize(645);
                item13.Left = UpdByFontSize(645);
                item17.Left = UpdByFontSize(645);
                item19.Left = UpdByFontSize(645);
                item2.Left = UpdByFontSize(820);
                item6.Left = UpdByFontSize(820);
                item10.Left = UpdByFontSize(820);
                item14.Left = UpdByFontSize(820);
                item18.Left = UpdByFontSize(820);
                item20.Left = UpdByFontSize(820);
                item3.Left = UpdByFontSize(895);
                item7.Left = UpdByFontSize(895);
                item11.Left = UpdByFontSize(895);
                item15.Left = UpdByFontSize(895);
                item4.Left = UpdByFontSize(947);
                item8.Left = UpdByFontSize(947);
                item12.Left = UpdByFontSize(947);
                item16.Left = UpdByFontSize(947);
            }
            finally
            {
                // The 28 items and the collection are released in the reverse of the order in
                // which they were fetched.
                Memory.ReleaseComObject(item28);
                Memory.ReleaseComObject(item27);
                Memory.ReleaseComObject(item26);
                Memory.ReleaseComObject(item25);
                Memory.ReleaseComObject(item24);
                Memory.ReleaseComObject(item23);
                Memory.ReleaseComObject(item22);
                Memory.ReleaseComObject(item21);
                Memory.ReleaseComObject(item20);
                Memory.ReleaseComObject(item19);
                Memory.ReleaseComObject(item18);
                Memory.ReleaseComObject(item17);
                Memory.ReleaseComObject(item16);
                Memory.ReleaseComObject(item15);
                Memory.ReleaseComObject(item14);
                Memory.ReleaseComObject(item13);
                Memory.ReleaseComObject(item12);
                Memory.ReleaseComObject(item11);
                Memory.ReleaseComObject(item10);
                Memory.ReleaseComObject(item9);
                Memory.ReleaseComObject(item8);
                Memory.ReleaseComObject(item7);
                Memory.ReleaseComObject(item6);
                Memory.ReleaseComObject(item5);
                Memory.ReleaseComObject(item4);
                Memory.ReleaseComObject(item3);
                Memory.ReleaseComObject(item2);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Drops this form's manager once the form has closed, so its costing data is not kept for
        /// a closed form.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CostedBillOfMaterialsGuiManager.DisposeInstance(FormUID);
        }

        /// <summary>
        /// Only events from the form type named in the EnableEvent attribute are handled by this
        /// class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CstdBlMts";
        }

        /// <summary>
        /// Returns the raw CstCatCode value, which can be empty. The link handler replaces an empty
        /// value with "000".
        /// </summary>
        private string GetCostCategoryCode(Form form)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("CstCatCode");
            try
            {
                return userDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Reads the ItemCode column of DataDt at a 0-based row number and returns its string form.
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
        /// Returns an empty string unless both ItemCode and RevCode of the row are set. Otherwise
        /// the extractor turns the pair into a bill of materials code.
        /// </summary>
        private string GetBillOfMaterialsCode(Form form, int rowNo)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("DataDt");
            try
            {
                object value = dataTable.GetValue("ItemCode", rowNo);
                object value2 = dataTable.GetValue("RevCode", rowNo);
                if (value == null || string.IsNullOrEmpty(value.ToString()))
                {
                    return string.Empty;
                }
                if (value2 == null || string.IsNullOrEmpty(value2.ToString()))
                {
                    return string.Empty;
                }
                return BillOfMaterialsExtractor.GetCode(string.Empty, value.ToString(), value2.ToString());
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Converts the row's Type column text to an ItemType through an explicit cast from string.
        /// The link handler relies on this value to choose what to open.
        /// </summary>
        private ItemType GetType(Form form, int rowNo)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("DataDt");
            try
            {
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
