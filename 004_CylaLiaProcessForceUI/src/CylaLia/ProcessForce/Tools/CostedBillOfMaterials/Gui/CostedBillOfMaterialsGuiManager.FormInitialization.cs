/*
 * Loads and prepares the costed bill of materials form in static calculation mode, with its option
 * checkboxes and batch size disabled and reset. If cost data is not yet filled for the BOM header
 * item, revision and cost category, it first runs a cost roll-up for that one item and saves the
 * item costing document. Then it initializes the data manager, builds the header, matrix columns,
 * totals and layout, and registers this manager in Instances under the form id. The helpers
 * release the COM objects they fetch in finally blocks. GetBatchSize reads a batch size from
 * either the BOM table or the item costing table and falls back to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tools.Data;
using CylaLia.Core.DI;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Tools.Forms.DocumentInformation;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    partial class CostedBillOfMaterialsGuiManager
    {
        /// <summary>
        /// Throws FormCouldNotBeLoadedException when no form is loaded and
        /// DataCoultNotBeExtractedException when the data manager extracts nothing. The Form field
        /// is set only while this method runs and is null again when it returns, even after a
        /// throw.
        /// </summary>
        public void InitializeForm()
        {
            this.Form = FormDispatcher.Dispatch("CostedBom").LoadForm();
            if (Form == null)
                throw new FormCouldNotBeLoadedException();

            // The form's UniqueID is stored as both FormId and InitializedFormId. FormId is also
            // the key used for Instances below.
            FormId = Form.UniqueID;
            InitializedFormId = FormId;
            try
            {
                // Freezing batches the many UI changes into one redraw. The finally block always
                // unfreezes, even when a step throws.
                this.Form.Freeze(true);
                SetStaticMode(this.Form);
                // Disabling the controls also resets their data sources to "N" and a batch size of
                // 1. This happens before the DataManager flags below are read from the same form.
                SetControls(this.Form, false);

                // Dynamic calculations stay off to match the static "S" calculation type set just
                // above.
                this.DataManager.UseDynamicCalculations = false;
                this.DataManager.UseRealRawMaterialsCosts = UseRealRawMaterialsCosts(this.Form);
                this.DataManager.UseFinalGoodBatchSize = UseFinalGoodBatchSize(this.Form);
                this.DataManager.UseOwnCoproductsCosts = UseOwnCoproductsCosts(this.Form);
                this.DataManager.UseOwnScrapCosts = UseOwnScrapCosts(this.Form);

                var routingCode = CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data.CostedBillOfMaterialsDataManager.GetDefaultRouting(Token, DataManager.BillOfMaterialsCode);
                // Pre-calculate Costs - required structures must have been
                // calculated
                string itemCode, revisionCode;
                CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetBomHeaderItemInfo(Token, Code, out itemCode, out revisionCode);
                // The roll-up runs only when costed BOM data is missing, so reopening an already
                // costed item skips the work.
                if (!IsCostedBomDataFilled(itemCode, revisionCode, this.CostCategoryCode))
                {
                    var costingCode = CylaLia.ProcessForce.API.Tools.ItemUtils.GetItemCostingCode(Token, itemCode, revisionCode, this.CostCategoryCode);
                    IItemCosting costing = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(Token, CylaLia.ProcessForce.API.Core.ObjectTypes.pf_ItemCosting);
                    costing.GetByKey(costingCode);

                    var rollUpManager = new CylaLia.ProcessForce.API.Costing.New.RollUpManager(Token);
                    // ItemCodeFrom and ItemCodeTo are the same code and OverStructure is false, so
                    // the roll-up covers just this item in one cost category. It runs across the
                    // item's warehouses with all own-cost and batch-size options off.
                    var parameters = new API.Costing.New.RollUpParameters()
                    {
                        CostCategories = new List<string>() { this.CostCategoryCode },
                        Warehouses = CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data.CostedBillOfMaterialsDataManager.GetWarehouses(Token, itemCode).Keys.ToList(),
                        OverStructure = false,
                        ItemCodeFrom = itemCode,
                        ItemCodeTo = itemCode,
                        Revision = revisionCode,
                        UseCoproductOwnCost = false,
                        UseScrapOwnCost = false,
                        UseFGBatchSize = false,
                        ItemCostingUdo = costing
                    };

                    rollUpManager.Configure(parameters);
                    // The costed BOM lines exporter is attached before Run so that the roll-up
                    // results are exported during that run.
                    rollUpManager.WithExport<API.Costing.New.Export.CostedBomLinesExporter>();
                    rollUpManager.Run();

                    // The costing document changed by the roll-up is saved only after Run
                    // finishes.
                    costing.Update();
                }

                // This runs after any roll-up, so the data it extracts includes the freshly
                // calculated costs.
                DataManager.Initialize(false, routingCode, false, 1);
                if (!DataManager.IsExtracted)
                    throw new DataCoultNotBeExtractedException();

                InitializeFormHeader();

                // The depth level comes from the extracted data and must be set before the data
                // table and matrix columns are built.
                this.DepthLevel = CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data.CostedBillOfMaterialsDataManager.CalculateDepthLevel(DataManager.Data);

                InitializeDataTableColumns();
                InitializeMatrixColumns(false);
                ColorAndResizeMatrixNew(false);
                LoadColumnSettings();

                RefreshTotalsAndBatchSize(false);
                Resize();

                // The manager is registered before UpdateForm so that code run during the update
                // can find it. It is removed again if the update fails, so no half-initialized
                // entry remains.
                Instances.Add(FormId, this);
                try
                {
                    UpdateForm(this.Form, GetRoutingCode(this.Form));
                }
                catch
                {
                    Instances.Remove(FormId);
                    throw;
                }
            }
            finally
            {
                // Releasing and clearing Form here means methods that use Form, such as Resize,
                // work only while initialization is running.
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.Form);
                Form = null;
            }
        }

        /// <summary>
        /// Sets the CalcType user data source to "S". InitializeForm pairs this with
        /// UseDynamicCalculations = false.
        /// </summary>
        private void SetStaticMode(SAPbouiCOM.Form form)
        {
            var formDataSource = form.DataSources;
            var userDataSources = formDataSource.UserDataSources;
            var dsCalcType = userDataSources.Item("CalcType");
            try { dsCalcType.ValueEx = "S"; }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsCalcType);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
            }
        }

        /// <summary>
        /// Enables or disables the four option checkboxes and the batch size textbox together. Only
        /// disabling also rewrites their values, to "N" for each option and "1" for the batch size;
        /// enabling leaves the values as they are.
        /// </summary>
        internal static void SetControls(SAPbouiCOM.Form form, bool enable)
        {
            var items = form.Items;
            Item useRealItem = items.Item("UseRealCbx");
            Item useOCPCItem = items.Item("UseOCPCCbx");
            Item useOSCCItem = items.Item("UseOSCCCbx");
            Item useFGBSItem = items.Item("UseFGBSCbx");
            Item batchSizeItem = items.Item("BatSizeTbx");
            try
            {
                useRealItem.Enabled = enable;
                useOCPCItem.Enabled = enable;
                useOSCCItem.Enabled = enable;
                useFGBSItem.Enabled = enable;
                batchSizeItem.Enabled = enable;

                if (!enable)
                {
                    var formDataSource = form.DataSources;
                    var userDataSources = formDataSource.UserDataSources;
                    var dsUseReal = userDataSources.Item("UseReal");
                    var dsUseFGBS = userDataSources.Item("UseFGBS");
                    var dsUseOCPC = userDataSources.Item("UseOCPC");
                    var dsUseOSCC = userDataSources.Item("UseOSCC");
                    var dsBatchSize = userDataSources.Item("BatchSize");
                    try
                    {
                        dsUseReal.ValueEx = "N";
                        dsUseFGBS.ValueEx = "N";
                        dsUseOCPC.ValueEx = "N";
                        dsUseOSCC.ValueEx = "N";
                        dsBatchSize.ValueEx = "1";
                    }
                    finally
                    {
                        // The data source objects are released in the reverse order they were
                        // fetched, with the parent collections last.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsBatchSize);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsUseOSCC);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsUseOCPC);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsUseFGBS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsUseReal);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useFGBSItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useOSCCItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useOCPCItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useRealItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Uses the vertical gap between two batch size textboxes as spacing. For example,
        /// OrgBSizTbx.Top 100 and TcTotTbx.Top 85 give a padding of 15 and a matrix top of 125.
        /// With the footer item "1" at 400, the matrix height is 400 - 20 - 125 = 255, and its
        /// width is the form width minus 20.
        /// </summary>
        internal void Resize()
        {
            var items = Form.Items;
            var batchSizeItem = items.Item("BatSizeTbx");
            Item useOSCCLblItem = items.Item("UseOSCCLbl");
            Item dataItem = items.Item("DataMtx");
            var footerItem = items.Item("1");

            var newBaseBatchSizeItem = items.Item("OrgBSizTbx");
            var newTotalCostsBatchSizeItem = items.Item("TcTotTbx");
            try
            {
                // Actually - based on pixel math. Just in case there will be multiple resolutions in use.
                // +10 is shift for matrix border from FinalGood Batch Size Item
                var padding = newBaseBatchSizeItem.Top - newTotalCostsBatchSizeItem.Top;

                dataItem.Top = newBaseBatchSizeItem.Top + padding + 10;
                // A footer top that is less than 20 pixels below the computed matrix top would
                // give a zero or negative height.
                dataItem.Height = footerItem.Top - 20 - dataItem.Top;
                dataItem.Width = Form.Width - 20;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(newTotalCostsBatchSizeItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(newBaseBatchSizeItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(footerItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useOSCCLblItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Returns value as a percent of total, for example 25 of 200 gives 12.5. A total of 0
        /// returns 0 instead of dividing by zero.
        /// </summary>
        private double GetPercentage(double value, double total)
        {
            if (total == 0)
                return 0;
            return (value / total) * 100;
        }

        /// <summary>
        /// When isFromBOM is true, it reads the batch size from the BOM record for the item and
        /// revision, and costCategoryCode is ignored. Otherwise it reads the optimal cost batch
        /// size from the item costing record for the item, revision and cost category.
        /// </summary>
        private double GetBatchSize(string itemCode, string revisionCode, string costCategoryCode, bool isFromBOM)
        {
            try
            {
                QueryManager queryManager = new QueryManager();
                if (isFromBOM)
                {
                    queryManager.SimpleTableName = "@DORBEFEN_OBOM";
                    queryManager.SetSimpleResultFields("U_BatchSize");
                    queryManager.SetSimpleWhereFields("U_ItemCode", "U_Revision");
                    using (var rs = queryManager.ExecuteSimpleParameters("", itemCode, revisionCode))
                    {
                        // A missing BOM row yields 0 rather than an exception.
                        if (rs.RecordCount == 0)
                            return 0;
                        return rs.Fields.Item("U_BatchSize").Value;
                    }
                }
                else
                {
                    queryManager.SimpleTableName = "@DORBEFEN_OITC";
                    queryManager.SetSimpleResultFields("U_OptCostBatchSize");
                    queryManager.SetSimpleWhereFields("U_ItemCode", "U_RevCode", "U_CostCategoryCode");
                    // The item costing lookup has three filter values matching the three where
                    // fields, in the same order.
                    using (var rs = queryManager.ExecuteSimpleParameters("", itemCode, revisionCode, costCategoryCode))
                    {
                        if (rs.RecordCount == 0)
                            return 0;
                        return rs.Fields.Item("U_OptCostBatchSize").Value;
                    }
                }
            }
            catch
            {
                // Any failure, whether in the query or in converting the field value, also yields
                // 0. Callers therefore cannot tell a failure apart from a missing row or a stored
                // zero.
                return 0;
            }
        }
    }
}
