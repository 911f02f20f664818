/*
 * Rebuilds and controls the costed bill of materials form for the manager class this partial file
 * extends. ExpandCollapseNew maps a grid row, through its Guid column, to a row in
 * CostingData.RolledReport and flips that row's Collapsed flag. The Use… helpers read Y/N options
 * from the form's user data sources. UpdateForm stores the form, creates a new data manager from
 * the current selections and those options, initializes it, and then reloads the columns, matrix,
 * settings and totals with redrawing frozen. IsCostedBomDataFilled reports whether GetITC7Records
 * returns any record.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.UDT;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Costing;
using CylaLia.ProcessForce.API.Costing.New;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.API.FormularUDF;
using CylaLia.ProcessForce.API.General;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Queries;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    internal partial class CostedBillOfMaterialsGuiManager
    {
        /// <summary>
        /// Only toggles the Collapsed flag in the data and does not redraw the matrix. A grid row
        /// with no matching Guid in the rolled report changes nothing.
        /// </summary>
        internal void ExpandCollapseNew(Form form, int rowNo)
        {
            // The COM wrappers are fetched before the try block and released in the finally block
            // in the reverse order they were obtained.
            DataSource dataSource = form.DataSources;
            DataTables dt = dataSource.DataTables;
            DataTable dtMain = dt.Item("DataDt");
            DataRows rws = dtMain.Rows;
            try
            {
                // A rowNo of -1 or one at or past the row count returns before GetValue is called.
                if (rowNo >= rws.Count || rowNo == -1)
                    return;
                // The hidden Guid column links each grid row to its RolledReport row.
                var guid = dtMain.GetValue("Guid", rowNo).ToString();

                var costRolledRow = CostingData.RolledReport.Rows.FirstOrDefault(
                    p => p.U_Guid == guid
                       );
                if (costRolledRow != null)
                {
                    costRolledRow.Collapsed = !costRolledRow.Collapsed;
                }
            }
            finally
            {
                Memory.ReleaseComObject(rws);
                Memory.ReleaseComObject(dtMain);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Returns true only for the exact value "Y". An empty string or any other value gives
        /// false.
        /// </summary>
        private bool UseRealRawMaterialsCosts(Form form)
        {
            DataSource ds = form.DataSources;
            UserDataSources uds = ds.UserDataSources;
            UserDataSource userDataSourceUseRealRawMaterialsCosts = uds.Item("UseReal");
            try
            {
                if (userDataSourceUseRealRawMaterialsCosts.ValueEx == "Y") return true;
                return false;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSourceUseRealRawMaterialsCosts);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Same pattern reading the "UseOCPC" source. The variable keeps the name used in the
        /// previous method.
        /// </summary>
        private bool UseOwnCoproductsCosts(Form form)
        {
            DataSource ds = form.DataSources;
            UserDataSources uds = ds.UserDataSources;
            UserDataSource userDataSourceUseRealRawMaterialsCosts = uds.Item("UseOCPC");
            try
            {
                if (userDataSourceUseRealRawMaterialsCosts.ValueEx == "Y") return true;
                return false;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSourceUseRealRawMaterialsCosts);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Same pattern reading the "UseOSCC" source.
        /// </summary>
        private bool UseOwnScrapCosts(Form form)
        {
            DataSource ds = form.DataSources;
            UserDataSources uds = ds.UserDataSources;
            UserDataSource userDataSourceUseRealRawMaterialsCosts = uds.Item("UseOSCC");
            try
            {
                if (userDataSourceUseRealRawMaterialsCosts.ValueEx == "Y") return true;
                return false;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSourceUseRealRawMaterialsCosts);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
            }
        }

        [Log]
        public void UpdateForm(Form form, string routingCode, bool changeBatchSize = false, double batchSize = 1)
        {
            // The form is stored in the shared Form property, which the helper methods called
            // below read.
            Form = form;
            InitializeDecimalPlaces();
            if (Form == null)
                throw new InvalidFormException();
            FormId = Form.UniqueID;

            try
            {
                // Freezing hides the rebuild until the finally block unfreezes the form, which
                // also happens when an exception is thrown.
                Form.Freeze(true);
                // A new data manager is built on every call from the selected bill of materials
                // and cost category. All option flags are set on it before Initialize runs.
                DataManager = new CostedBillOfMaterialsDataManager(Token, GetSelectedBillOfMaterialsCode(), GetSelectedCostCategoryCode());
                DataManager.UseRealRawMaterialsCosts = UseRealRawMaterialsCosts(Form);
                DataManager.UseFinalGoodBatchSize = UseFinalGoodBatchSize(Form);
                DataManager.UseOwnCoproductsCosts = UseOwnCoproductsCosts(Form);
                DataManager.UseOwnScrapCosts = UseOwnScrapCosts(Form);
                DataManager.UseDynamicCalculations = UseDynamicCalculation(Form);
                // A null or empty routing code sends false and "" to Initialize. Any other code is
                // passed through with true.
                if (string.IsNullOrEmpty(routingCode))
                    DataManager.Initialize(false, "", changeBatchSize, batchSize);
                else
                    DataManager.Initialize(true, routingCode, changeBatchSize, batchSize);
                // If extraction fails, an exception stops the rebuild, and the form is still
                // unfrozen.
                if (!DataManager.IsExtracted)
                    throw new DataCoultNotBeExtractedException();
                if (changeBatchSize)
                {
                    // The batch size is applied only after the data has been initialized.
                    ChangeBatchSize(batchSize);
                }
                // The depth level is computed from the extracted data before the table and matrix
                // columns are built.
                DepthLevel = CostedBillOfMaterialsDataManager.CalculateDepthLevel(DataManager.Data);

                InitializeDataTableColumns();

                InitializeMatrixColumns(true);
                // LoadData takes the same routing switch as Initialize above.
                if (string.IsNullOrEmpty(routingCode))
                    LoadData(false, "");
                else
                    LoadData(true, routingCode);

                // The order is: fill the matrix, color it, apply column settings, refresh totals,
                // then resize.
                LoadDataToMatrix();
                ColorAndResizeMatrixNew(true, null);
                LoadColumnSettings(null);
                RefreshTotalsAndBatchSize(changeBatchSize, null);
                Resize();
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true when at least one record matches. The using block disposes the recordset.
        /// </summary>
        internal bool IsCostedBomDataFilled(string itemCode, string revCode, string costCategoryCode)
        {
            using (CTRecordset rs = CylaLia.ProcessForce.API.Queries.Query.CostingQueries.GetITC7Records(Token, itemCode, revCode, costCategoryCode))
            {
                return rs.RecordCount > 0;
            }
        }
    }
}
