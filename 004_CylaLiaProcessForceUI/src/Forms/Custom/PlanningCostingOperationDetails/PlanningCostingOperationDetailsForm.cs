/*
 * Shows planned against actual figures for one manufacturing order in a SAP Business One form:
 * operation and resource times, material costs, resource costs and header totals. InitializeForm
 * takes the order object from FormDataHolder and runs one planning costing query. The recordset is
 * walked twice, first into the times grid and then into the resource cost grid, four records per
 * resource. The material grid is filled from the order's item lines. The row-position fields and
 * the operation-tracking fields are shared between walks and reset after each. SetDocumentInfo
 * comes last because its totals read back header fields that the material and resource steps
 * wrote.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using System;
using System.Collections.Generic;
using System.Drawing;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Support;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Queries.PlanningCostingDetails;
using CylaLia.ProcessForce.API.Tools;
using SAPbobsCOM;
using System.IO;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlanningCostingOperationDetails
{
    [LoadForm("DORBEFEN_PLCOPERDTLS", @"UI/Forms/Custom/PlanningCostingOperationDetails/PlanningCostingOperationDetails.xml",
        new String[] { "DORBEFEN_PLCOPERDTLS" }, RequiredLicenceType.manufacturing,
        RequiredLicenceType.baseUser)]


    public class PlanningCostingOperationDetailsForm : AbstractFormInitializer
    {
        // Colours are held as Win32 integers because the SAP UI colour properties take that form;
        // the values are set once and shared by every instance.
        private static readonly int WHITE = ColorTranslator.ToWin32(Color.White);
        // Despite the name this holds DarkOrange; it is the font colour for a line whose actual is
        // zero while its planned value is above zero.
        private static readonly int YELLOW = ColorTranslator.ToWin32(Color.DarkOrange);
        private static readonly int RED = ColorTranslator.ToWin32(Color.Red);
        private static readonly int GREEN = ColorTranslator.ToWin32(Color.Green);

        // Row indexes into the times or cost DataTable for the current operation header, resource
        // row and first time row. Both grid walks move them and then reset them in their finally
        // blocks.
        private int operationBlockStart;
        private int resourceBlockStart;
        private int resourceTimesBlockStart;
        // operationSequence is the last operation sequence seen, and 0 means none yet.
        // GetOperationsData sets operationChanged from it, and resourceChanged records that the
        // previous block was another resource of the same operation.
        private int operationSequence;
        private bool operationChanged;
        private bool resourceChanged;

        // Running sums of planned (p) and actual (a) resource cost and fixed and variable
        // overhead, added to by SetResourceCostsData and written to the header by
        // SetResourceCostSummary.
        private double pRscCost;
        private double pRscFixOHCost;
        private double pRscVarOHCost;
        private double aRscCost;
        private double aRscFixOHCost;
        private double aRscVarOHCost;

        // Starting at -6 lets the first operation's "+= 6" in the grid walks land on row 0.
        public PlanningCostingOperationDetailsForm(Application application) : base(application){
            operationBlockStart = -6;
        }

        public override void InitializeForm(Form form)
        {
            CTRecordset recordSet = null;
            try
            {
                // Freezing stops redraws while the three grids and the header are filled; the
                // finally block always unfreezes and shows the form, even when a step throws.
                form.Freeze(true);
                // Select first folder
                ((IItem)form.Items.Item("folder01")).Click(BoCellClickType.ct_Regular);
                // Get UDO representing Manufacturing Order from data centralizer
                IManufacturingOrder manufacturingOrderUdo = GetSourceUdo();
                // The order's DocEntry is the key passed to the planning costing query, and the
                // one recordset it returns feeds both operation grids.
                int documentDocEntry = GetSourceDocumentNumber(manufacturingOrderUdo);
                // Planning Costing Query
                recordSet = GetPlanningCostingData(documentDocEntry);
                
                // Resource(Operation) Times Grid
                Grid paRscTimeGrid = form.Items.Item("paRscTime").Specific as Grid;
                // CommonSetting is kept so that rows and cells can be coloured while the DataTable
                // is filled.
                CommonSetting paRscTimeGridCommonSettings = paRscTimeGrid.CommonSetting;
                // Initialize grid for operation and resources
                SetColumnLinkedButton(GetGridColumnColumn(paRscTimeGrid, "operCode"), "4");
                SetColumnLinkedButton(GetGridColumnColumn(paRscTimeGrid, "rscCode"), "4");
                DataTable paRscTimeGridDataTable = paRscTimeGrid.DataTable;
                // Sizes the DataTable before filling it and leaves the recordset back on its first
                // record, so the walk that follows starts at the top.
                InitializeDataTable(paRscTimeGridDataTable, recordSet);
                // The order's actual quantity is passed on, but the time rows are built only from
                // recordset fields.
                SetResourcesTimes(recordSet, paRscTimeGridDataTable, paRscTimeGridCommonSettings, manufacturingOrderUdo.U_ActualQty);

                // Material Costs Grid
                Grid paMatCostGrid = form.Items.Item("paMatCost").Specific as Grid;
                // The material grid is filled from the order's item lines rather than from the
                // query recordset; the auto sums below give column totals under each cost column.
                SetColumnLinkedButton(GetGridColumnColumn(paMatCostGrid, "itemCode"), "4");
                (paMatCostGrid.Columns.Item("plnCost") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                (paMatCostGrid.Columns.Item("plnFixCost") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                (paMatCostGrid.Columns.Item("plnVarCost") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                (paMatCostGrid.Columns.Item("actCost") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                (paMatCostGrid.Columns.Item("actFixCost") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                (paMatCostGrid.Columns.Item("actVarCost") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                (paMatCostGrid.Columns.Item("costVar") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                (paMatCostGrid.Columns.Item("fixCostVar") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                (paMatCostGrid.Columns.Item("varCostVar") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                // Planning Costing Query / Actual Costing Query
                SetMaterialCosts(manufacturingOrderUdo, paMatCostGrid.DataTable, paMatCostGrid, form);

                // Resource(Operation) Cost Grid               
                Grid paRscCostGrid = form.Items.Item("paRscCost").Specific as Grid;
                CommonSetting paRscCostGridCommonSettings = paRscCostGrid.CommonSetting;
                // Initialize grid for operation and resources
                SetColumnLinkedButton(GetGridColumnColumn(paRscCostGrid, "operCode"), "4");
                SetColumnLinkedButton(GetGridColumnColumn(paRscCostGrid, "rscCode"), "4");
                DataTable paRscCostGridDataTable = paRscCostGrid.DataTable;
                // The same recordset is sized again for the cost grid; SetResourcesTimes has
                // already moved it back to the first record in its finally block.
                InitializeDataTable(paRscCostGridDataTable, recordSet);
                // This call also fills the resource header fields through SetResourceCostSummary,
                // which SetTotalCostsInfo later reads back.
                SetResourceCosts(recordSet, paRscCostGridDataTable, paRscCostGridCommonSettings, manufacturingOrderUdo.U_ActualQty, form);

                // Set document info
                SetDocumentInfo(manufacturingOrderUdo, form);
            }
            finally
            {
                // The form is made visible whether or not initialization succeeded, and the
                // recordset's memory is released only if the query was created.
                form.Visible = true;
                form.Freeze(false);
                if (recordSet != null)
                    recordSet.CleanMemory();
            }
        }

        // Gives the resizing support the item ids to adjust when the form changes size, each with
        // the flags passed to its constructor.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            return new List<CylaLia.Core.UI.Resizing.Control>
            {
                new CylaLia.Core.UI.Resizing.Control("okBtn", false),
                new CylaLia.Core.UI.Resizing.Control("rect01", true, true),
                new CylaLia.Core.UI.Resizing.Control("paRscTime", true, true),
                new CylaLia.Core.UI.Resizing.Control("paMatCost", true, true),
                new CylaLia.Core.UI.Resizing.Control("paRscCost", true, true)
            };
        }

        #region Main Methods
        // Writes the material header fields. The material total from the query is added to both
        // the planned and the actual material cost. The variances are taken from the sums without
        // it, and that gives the same result because the same amount cancels out. For example,
        // planned 100, actual 120 and a material total of 10 show 110 and 130, with a variance of
        // 20.
        private void SetItemCosts(double plannedCostSum, double actualCostSum, double plannedFixOHSum, double plannedVarOHSum, double actualFixOHSum, double actualVarOHSum, Form form, double caTotalCost)
        {
            int priceDecimalPlaces = GetPriceDecimalPlaces();
            SetFieldValue(form, "plnMatCost", plannedCostSum + caTotalCost, priceDecimalPlaces);
            SetFieldValue(form, "actMatCost", actualCostSum + caTotalCost, priceDecimalPlaces);
            SetFieldValue(form, "plnFixMat", plannedFixOHSum, priceDecimalPlaces);
            SetFieldValue(form, "plnVarMat", plannedVarOHSum, priceDecimalPlaces);
            SetFieldValue(form, "actFixMat", actualFixOHSum, priceDecimalPlaces);
            SetFieldValue(form, "actVarMat", actualVarOHSum, priceDecimalPlaces);
            // Each variance is actual minus planned, rounded to price decimals, and it colours its
            // field through SetFieldValueVariance.
            SetFieldValueVariance(form, "matVar", actualCostSum, plannedCostSum, priceDecimalPlaces);
            SetFieldValueVariance(form, "matFixVar", actualFixOHSum, plannedFixOHSum, priceDecimalPlaces);
            SetFieldValueVariance(form, "matVarVar", actualVarOHSum, plannedVarOHSum, priceDecimalPlaces);
        }
        // Writes one grid row per item line that has an item code, in order, skipping lines
        // without a code. Every cost on a row is a unit cost times the planned quantity (U_Result)
        // or times the actual quantity. The six totals go to SetItemCosts for the header.
        private void SetMaterialCosts(IManufacturingOrder sourceUdo, DataTable dt, Grid grid, Form form)
        {
            int itemsCountWithCosts = 0;

            double totalPlnMatCost = 0;
            double totalActMatCost = 0;
            double totalPlnMatFixOhCost = 0;
            double totalPlnMatVarOhCost = 0;
            double totalActMatFixOhCost = 0;
            double totalActMatVarOhCost = 0;

            // Read once for the finished item, revision and warehouse, and added to the material
            // header totals only, never to the grid rows.
            var caTotalCost = GetCaTotalCost(sourceUdo.U_ItemCode, sourceUdo.U_Revision, sourceUdo.U_Warehouse);
            // Rows are added only while itemsloopCount is below this count, so N coded lines add
            // N-1 rows. Writes at indexes 0 to N-1 therefore rely on the table already holding one
            // row. For example, with 3 coded lines rows are added on passes 1 and 2 and not on
            // pass 3.
            int itemsCount = GetItemsCount(sourceUdo.Items);
            int itemsloopCount = 1;

            var paGridCommonSettings = grid.CommonSetting;
            var quantityDecimalPlaces = GetAmountDecimalPlaces();
            var priceDecimalPlaces = GetPriceDecimalPlaces();
            foreach (IManufacturingOrderItems item in sourceUdo.Items)
            {
                if (!string.IsNullOrEmpty(item.U_ItemCode))
                {
                    // itemsCount counts only items with a code. itemsloopCount also only advances
                    // for items with a code.
                    if(itemsloopCount < itemsCount)
                        dt.Rows.Add();
                    // itemsCountWithCosts is the DataTable row index; it advances only for coded
                    // lines, so the grid has no gaps for skipped lines.
                    dt.SetValue("seq", itemsCountWithCosts, item.U_Sequence);
                    dt.SetValue("itemCode", itemsCountWithCosts, item.U_ItemCode);
                    dt.SetValue("itemName", itemsCountWithCosts, item.U_Description);
                    dt.SetValue("plnQty", itemsCountWithCosts, item.U_Result);
                    dt.SetValue("actQty", itemsCountWithCosts, item.U_ActualQty);

                    var varianceQty = item.U_ActualQty - item.U_Result;
                    dt.SetValue("qtyVar", itemsCountWithCosts, varianceQty);
                    varianceQty = Math.Round(varianceQty, quantityDecimalPlaces);
                    // Quantity variance colouring uses quantity decimals, so a difference that
                    // rounds to zero leaves column 6 uncoloured.
                    SetGridCellColor(item.U_ActualQty, item.U_Result, itemsCountWithCosts, 6, paGridCommonSettings, quantityDecimalPlaces);

                    double itemCost;
                    // A line that IsSemiGood finds in the query takes its unit cost from
                    // GetItemCost; any other line uses the cost stored on the order line.
                    if(IsSemiGood(item))
                        itemCost = GetItemCost(item.U_ItemCode,item.U_WhsCode, item.U_Revision);
                    else
                        itemCost = item.U_ItemCost;

                    // For example, unit cost 2.5 with planned 10 and actual 12 gives plnCost 25
                    // and actCost 30. The variance is 5, which rounds to a positive number, so
                    // column 13 turns red.
                    var plannedMatCost = itemCost * item.U_Result;
                    dt.SetValue("plnCost", itemsCountWithCosts, plannedMatCost);
                    totalPlnMatCost += plannedMatCost;

                    var actualMatCost = itemCost * item.U_ActualQty;
                    dt.SetValue("actCost", itemsCountWithCosts, actualMatCost);
                    totalActMatCost += actualMatCost;

                    var varianceMatCost = actualMatCost - plannedMatCost;
                    dt.SetValue("costVar", itemsCountWithCosts, varianceMatCost);
                    varianceMatCost = Math.Round(varianceMatCost, priceDecimalPlaces);
                    SetGridCellColor(actualMatCost, plannedMatCost, itemsCountWithCosts, 13, paGridCommonSettings, priceDecimalPlaces);

                    // Overhead uses the line's fixed and variable unit costs times the same
                    // planned and actual quantities, whichever way the main unit cost was chosen.
                    var plannedMatOhFixCost = item.U_FixedCost * item.U_Result;
                    dt.SetValue("plnFixCost", itemsCountWithCosts, plannedMatOhFixCost);
                    totalPlnMatFixOhCost += plannedMatOhFixCost;

                    var plannedMatOhVarCost = item.U_VariableCost * item.U_Result;
                    dt.SetValue("plnVarCost", itemsCountWithCosts, plannedMatOhVarCost);
                    totalPlnMatVarOhCost += plannedMatOhVarCost;

                    var actualMatOhFixCost = item.U_FixedCost * item.U_ActualQty;
                    dt.SetValue("actFixCost", itemsCountWithCosts, actualMatOhFixCost);
                    totalActMatFixOhCost += actualMatOhFixCost;
                    
                    var actualMatOhVarCost = item.U_VariableCost * item.U_ActualQty;
                    dt.SetValue("actVarCost", itemsCountWithCosts, actualMatOhVarCost);
                    totalActMatVarOhCost += actualMatOhVarCost;

                    var fixCostVar = actualMatOhFixCost - plannedMatOhFixCost;
                    var varCostVar = actualMatOhVarCost - plannedMatOhVarCost;              
                    dt.SetValue("fixCostVar", itemsCountWithCosts, fixCostVar);
                    dt.SetValue("varCostVar", itemsCountWithCosts, varCostVar);
                    SetGridCellColor(actualMatOhFixCost, plannedMatOhFixCost, itemsCountWithCosts, 14, paGridCommonSettings, priceDecimalPlaces);
                    SetGridCellColor(actualMatOhVarCost, plannedMatOhVarCost, itemsCountWithCosts, 15, paGridCommonSettings, priceDecimalPlaces);

                    itemsloopCount++;
                    itemsCountWithCosts++;
                }
            }          

            // The totals go to the header only after every line has been added.
            SetItemCosts(totalPlnMatCost, totalActMatCost, totalPlnMatFixOhCost, totalPlnMatVarOhCost, totalActMatFixOhCost, totalActMatVarOhCost, form, caTotalCost);
        }
        // Returns the U_CAMaterial value of the first record for the item, revision and warehouse.
        // The result is 0 when the query finds nothing or the field is empty, and the text is
        // parsed with invariant culture.
        private double GetCaTotalCost(string itemCode, string revCode, string whsCode)
        {
            using (CTRecordset recordSet = new PlanningCostingDetailsQueries().GetCaTotalCosts(string.Empty, itemCode, revCode, whsCode))
            {
                if (recordSet.RecordCount == 0)
                    return 0;

                string caMatCostTotal = recordSet.Fields.Item("U_CAMaterial").Value;
                if (string.IsNullOrEmpty(caMatCostTotal))
                    return 0;
                return Convert.ToDouble(caMatCostTotal, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        // Same walk and row layout as SetResourcesTimes, but each resource's four records become
        // cost rows. Planned and actual costs build up in the pRsc and aRsc fields across all
        // blocks. Those sums are written to the header after the loop and then cleared in finally.
        private void SetResourceCosts(CTRecordset rs, DataTable dt, CommonSetting cs, double actualQty, Form form)
        {
            try
            {
                // Loop through each row
                int index = 0;
                while (!rs.EoF)
                {
                    var operationsData = GetOperationsData(rs);
                    // A new operation steps 6 rows past the last header only if the previous block
                    // did not already set operationBlockStart; the else branch sets it to the row
                    // just after the current resource block.
                    if (operationChanged == true)
                    {
                        if (resourceChanged == false)
                            operationBlockStart += 6;
                        resourceBlockStart = operationBlockStart + 1;
                        resourceTimesBlockStart = resourceBlockStart + 1;
                        resourceChanged = false;
                    }
                    else
                    {
                        resourceChanged = true;
                        resourceBlockStart += 5;
                        resourceTimesBlockStart = resourceBlockStart + 1;
                        operationBlockStart = resourceTimesBlockStart + 4;
                    }

                    // Set operation data
                    SetOperationsData(operationsData, dt);

                    // Get resources data
                    var resourcesData = GetResourcesData(rs);
                    // Initialize group data
                    SetResourcesData(resourcesData, dt, cs);

                    // Reads four records and moves the recordset past them, so the loop reaches
                    // the next resource or EoF.
                    var resourceTimes = GetResourcesCostsDataEx(rs);
                    SetResourceCostsData(resourceTimes, dt, cs, actualQty);

                    // Move to next block marker
                    index = MoveToNextBlockMarker(ref index);
                }

                // Runs only when the loop finishes without an exception, and before finally clears
                // the sums it writes.
                SetResourceCostSummary(form);
            }
            finally
            {
                // Clear variables
                operationBlockStart = -6;
                // The block positions, operation tracking and cost sums go back to their start
                // values, so the next walk over the recordset starts clean.
                resourceBlockStart = 0;
                resourceTimesBlockStart = 0;
                operationSequence = 0;
                operationChanged = false;
                resourceChanged = false;
                pRscCost = 0;
                pRscFixOHCost = 0;
                pRscVarOHCost = 0;
                aRscCost = 0;
                aRscFixOHCost = 0;
                aRscVarOHCost = 0;
                // Move to fist item in recordset
                rs.MoveFirst();
            }
        }
        // Fills the header from the order object. Quantities are written with invariant culture
        // and are not rounded. Only the quantity variance is rounded, to the company quantity
        // precision.
        private void SetDocumentInfo(IManufacturingOrder sourceUdo, Form form)
        {
            form.DataSources.UserDataSources.Item("morDocNum").ValueEx = sourceUdo.DocNum.ToString();
            // The header field shows the series name that the query finds for the series number,
            // not the number itself.
            var manufacturingOrderSeries = GetManufacturingOrderSeriesNumber(sourceUdo.Series);
            form.DataSources.UserDataSources.Item("morSeries").ValueEx = manufacturingOrderSeries;

            form.DataSources.UserDataSources.Item("itm").ValueEx = sourceUdo.U_ItemCode;
            form.DataSources.UserDataSources.Item("itmName").ValueEx = sourceUdo.U_Description;
            form.DataSources.UserDataSources.Item("rtg").ValueEx = sourceUdo.U_RtgCode;
            form.DataSources.UserDataSources.Item("rev").ValueEx = sourceUdo.U_Revision;

            var plannedQty = sourceUdo.U_Quantity;
            form.DataSources.UserDataSources.Item("planQty").ValueEx = plannedQty.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var actualQty = sourceUdo.U_ActualQty;
            form.DataSources.UserDataSources.Item("actQty").ValueEx = actualQty.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // This returns the same admin setting as GetAmountDecimalPlaces.
            var fieldPrecision = GetQuantityPrecision();
            SetFieldValueVariance(form, "qtyVar", actualQty, plannedQty, fieldPrecision);

            // Must stay last: it reads back the material and resource fields written earlier, and
            // a field that was never filled would fail to parse in GetFieldValue.
            SetTotalCostsInfo(form);
        }
        // Grand totals add the material and resource costs to their fixed and variable overheads;
        // the planned material cost read here already includes the material total from the query.
        // For example, 110 + 40 + 5 + 3 + 2 + 1 gives a planned total of 161.
        private void SetTotalCostsInfo(Form form)
        {
            var priceDecimalPlaces = GetPriceDecimalPlaces();
            var plannedMaterialCost = GetFieldValue(form, "plnMatCost");
            var actualMaterialCost = GetFieldValue(form, "actMatCost");
            var plannedResourceCost = GetFieldValue(form, "plnRscCost");
            var actualResourceCost = GetFieldValue(form, "actRscCost");
            var matPlannedFixed = GetFieldValue(form, "plnFixMat");
            var matActualFixed = GetFieldValue(form, "actFixMat");
            var matPlannedVariable = GetFieldValue(form, "plnVarMat");
            var matActualVariable = GetFieldValue(form, "actVarMat");
            var rscPlannedFixed = GetFieldValue(form, "plnFixRsc");
            var rscActualFixed = GetFieldValue(form, "actFixRsc");
            var rscPlannedVariable = GetFieldValue(form, "plnVarRsc");
            var rscActualVariable = GetFieldValue(form, "actVarRsc");
            var plannedTotalCost = plannedMaterialCost + plannedResourceCost + matPlannedFixed + matPlannedVariable + rscPlannedFixed + rscPlannedVariable;
            var actualTotalCost = actualMaterialCost + actualResourceCost + matActualFixed + matActualVariable + rscActualFixed + rscActualVariable;

            SetFieldValue(form, "plnTotCost", plannedTotalCost, priceDecimalPlaces);
            SetFieldValue(form, "actTotCost", actualTotalCost, priceDecimalPlaces);

            SetFieldValueVariance(form, "totVar", actualTotalCost, plannedTotalCost, priceDecimalPlaces);
        }
        #endregion

        #region Helpers
        // value1 is the actual and value2 the planned. The colour depends on the sign of their
        // difference after rounding to precision, so 0.004 at 2 decimals counts as equal. Colours
        // are only ever set, never cleared.
        private void SetGridCellColor(double value1, double value2, int rowNum, int columnNumber, CommonSetting commonSettings, int precision)
        {
            // CommonSetting rows are addressed one above the DataTable row index, so DataTable row
            // 0 is cell row 1.
            int row = rowNum + 1;

            double variance = value1 - value2;
            variance = Math.Round(variance, precision);

            switch (Math.Sign(variance))
            {
                // A negative variance with actual 0 (for example planned 5, actual 0) gets a white
                // background and DarkOrange font. A positive actual below planned gets green, and
                // a negative actual is left uncoloured.
                case -1:
                    // Don't color cell if it wasn't used (Planned = 0 and Actual = 0)
                    if (value1 == 0)
                    {
                        commonSettings.SetCellBackColor(row, columnNumber, WHITE);
                        commonSettings.SetCellFontColor(row, columnNumber, YELLOW);
                        break;
                    }

                    if (value1 > 0)
                        commonSettings.SetCellFontColor(row, columnNumber, GREEN);
                    break;
                case 0:
                    break;
                // An actual above the planned value gets red font.
                case 1:
                    commonSettings.SetCellFontColor(row, columnNumber, RED);
                    break;
            }
        }
        // The value is rounded to precision and stored as invariant-culture text, which
        // GetFieldValue parses back with the same culture.
        private void SetFieldValue(Form form, string fieldName, double value, int precision)
        {
            form.DataSources.UserDataSources.Item(fieldName).ValueEx = Math.Round(value, precision).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        // Writes actual minus planned, rounded, into the data source and colours the edit field
        // with the same id. Red is set first on a negative variance, so it stays only when the
        // actual is negative. Actual 0 gives white and DarkOrange, and a positive actual gives
        // green.
        private void SetFieldValueVariance(Form form, string fieldName, double value1, double value2, int precision)
        {
            var dataSource = form.DataSources.UserDataSources.Item(fieldName);
            var variance = value1 - value2;
            variance = Math.Round(variance, precision);
            dataSource.ValueEx = variance.ToString(System.Globalization.CultureInfo.InvariantCulture);

            switch (Math.Sign(variance))
            {
                case -1:
                    EditText editText = form.Items.Item(fieldName).Specific as EditText;
                    editText.ForeColor = RED;

                    // Don't color cell if it wasn't used (Planned = 0 and Actual = 0)
                    if (value1 == 0)
                    {
                        editText.BackColor = WHITE;
                        editText.ForeColor = YELLOW;
                        break;
                    }

                    if (value1 > 0)
                        editText.ForeColor = GREEN;
                    break;
                case 0:
                    break;
                // A positive variance, meaning actual above planned, shows red.
                case 1:
                    EditText edit = form.Items.Item(fieldName).Specific as EditText;
                    edit.ForeColor = RED;
                    break;
            }
        }
        // Writes the resource sums built up by SetResourceCostsData; it must run before the sums
        // are reset.
        private void SetResourceCostSummary(Form form)
        {
            var priceDecimalPlaces = GetPriceDecimalPlaces();
            SetFieldValue(form, "plnRscCost", pRscCost, priceDecimalPlaces);
            SetFieldValue(form, "actRscCost", aRscCost, priceDecimalPlaces);
            SetFieldValue(form, "plnFixRsc", pRscFixOHCost, priceDecimalPlaces);
            SetFieldValue(form, "plnVarRsc", pRscVarOHCost, priceDecimalPlaces);
            SetFieldValue(form, "actFixRsc", aRscFixOHCost, priceDecimalPlaces);
            SetFieldValue(form, "actVarRsc", aRscVarOHCost, priceDecimalPlaces);
            SetFieldValueVariance(form, "rscVar", aRscCost, pRscCost, priceDecimalPlaces);
            SetFieldValueVariance(form, "rscFixVar", aRscFixOHCost, pRscFixOHCost, priceDecimalPlaces);
            SetFieldValueVariance(form, "rscVarVar", aRscVarOHCost, pRscVarOHCost, priceDecimalPlaces);
        }
        // Walks the ordered recordset one resource at a time. Each resource takes one resource row
        // followed by four time rows, and the first resource of an operation is preceded by one
        // header row. The walk assumes every resource has exactly four consecutive records. The
        // finally block resets the shared row state and rewinds the recordset so the cost walk can
        // reuse it.
        private void SetResourcesTimes(CTRecordset rs, DataTable dt, CommonSetting cs, double actualQty)
        {
            try
            {
                // Loop through each row
                int index = 0;
                while (!rs.EoF)
                {
                    var operationsData = GetOperationsData(rs);
                    // Example with operation 10 holding resources A and B, followed by operation
                    // 20 holding C. A gets header 0, resource row 1 and times 2 to 5. B, in the
                    // same operation, gets resource row 6 and times 7 to 10, and
                    // operationBlockStart becomes 11. Operation 20 then finds resourceChanged set,
                    // skips the +6, and gets header 11, resource row 12 and times 13 to 16.
                    if (operationChanged == true)
                    {
                        if(resourceChanged == false)
                            operationBlockStart += 6;
                        resourceBlockStart = operationBlockStart + 1;
                        resourceTimesBlockStart = resourceBlockStart + 1;
                        resourceChanged = false;
                    }
                    else
                    {
                        // Another resource of the same operation: the resource row moves 5 (one
                        // resource row plus four time rows) past the previous one, and the next
                        // header position is placed right after this block.
                        resourceChanged = true;
                        resourceBlockStart += 5;
                        resourceTimesBlockStart = resourceBlockStart + 1;
                        operationBlockStart = resourceTimesBlockStart + 4;
                    }

                    // Set operation data
                    SetOperationsData(operationsData, dt);

                    // Get resources data
                    var resourcesData = GetResourcesData(rs);
                    // Initialize group data
                    SetResourcesData(resourcesData, dt, cs);

                    // Must follow GetOperationsData and GetResourcesData, which read the current
                    // record before this call moves four records ahead.
                    var resourceTimes = GetResourcesTimesDataEx(rs);
                    SetResourcesTimesDataWorker(resourceTimes, dt, cs, actualQty);
                    
                    // Move to next block marker
                    index = MoveToNextBlockMarker(ref index);
                }
            }
            finally
            {
                // Clear variables
                operationBlockStart = -6;
                resourceBlockStart = 0;
                resourceTimesBlockStart = 0;
                operationSequence = 0;
                operationChanged = false;
                resourceChanged = false;
                // Move to fist item in recordset
                rs.MoveFirst();
            }
        }
        // Writes the four time rows of one resource starting at resourceTimesBlockStart and
        // advances that field one row per entry, leaving it at the row after the block.
        private void SetResourcesTimesDataWorker(List<ResourcesTimes> resourcesTimes, DataTable dt, CommonSetting cs, double actualQty)
        {
            // Pre-incrementing the counter gives the one-above row number that CommonSetting uses
            // for the same DataTable row.
            int localRowCounter = resourceTimesBlockStart;
            var timeRowColor = Color.FromArgb(250, 235, 226);
            foreach (var timeRow in resourcesTimes)
            {
                cs.SetRowBackColor(++localRowCounter, timeRowColor.ToArgb());

                // resourceTimesBlockStart is the DataTable row index and is moved at the end of
                // each pass.
                dt.SetValue("timeType", resourceTimesBlockStart, timeRow.TimeType);

                // Planned time is always rounded to minutes. Any time beneath will be shown as 0s.
                var totalTimeDisplay = FormatDisplayTime(TimeSpan.FromSeconds(timeRow.TotalTime));
                dt.SetValue("time", resourceTimesBlockStart, totalTimeDisplay);

                var actTimeDisplay = FormatDisplayTime(TimeSpan.FromSeconds(timeRow.RecordedTime));
                dt.SetValue("actTime", resourceTimesBlockStart, actTimeDisplay);
                
                // Gets the text of the absolute gap between actual and planned time; an earlier or
                // later actual time looks the same.
                dt.SetValue("timeVar", resourceTimesBlockStart, GetTimeDiff(actTimeDisplay,totalTimeDisplay));

                // Dates and HHMM times from the query are merged into one display string, or an
                // empty string when no date is set.
                dt.SetValue("sDateTime", resourceTimesBlockStart, FormatDateTimeString(timeRow.StartDate, timeRow.StartTime));
                dt.SetValue("sActDateTime", resourceTimesBlockStart, FormatDateTimeString(timeRow.RecorderStartDate, timeRow.RecordetStartTime));

                dt.SetValue("eDateTime", resourceTimesBlockStart, FormatDateTimeString(timeRow.EndDate, timeRow.EndTime));
                dt.SetValue("eActDateTime", resourceTimesBlockStart, FormatDateTimeString(timeRow.RecorderdEndDate, timeRow.RecordedEndTime));
                resourceTimesBlockStart++;
            }
        }
        // Called with the actual time first and the planned time second. Returns the absolute
        // difference in the same H:MM:SS form, for example "1:30:00" and "2:00:00" give "0:30:00".
        // Text that is not three colon-separated parts, including an empty string, gives
        // "00:00:00".
        private string GetTimeDiff(string timeValue2, string timeValue1)
        {
            var zeroTime = "00:00:00";

            try
            {
                var dt2 = ParseDisplayTime(timeValue2);
                var dt1 = ParseDisplayTime(timeValue1);
                var diff = (dt2 - dt1);

                // Duration makes a negative difference positive before formatting.
                return FormatDisplayTime(diff.Duration());
            }
            catch (FormatException)
            {
            }

            return zeroTime;
        }
        // Expects hours, minutes and seconds separated by colons, with hours allowed above 23;
        // "26:03:04" becomes 1 day, 2 hours, 3 minutes and 4 seconds.
        private static TimeSpan ParseDisplayTime(string timeValue)
        {
            var parts = timeValue.Split(':');
            if (parts.Length != 3)
                throw new FormatException();
            return new TimeSpan(int.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), int.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), int.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture));
        }
        // Colours the resource row and writes the resource code and name at resourceBlockStart.
        private void SetResourcesData(Tuple<string, string> resources, DataTable dt, CommonSetting cs)
        {
            int localRowCounter = resourceBlockStart;
            var resourceRowColor = Color.FromArgb(251, 228, 217);
            cs.SetRowBackColor(++localRowCounter, resourceRowColor.ToArgb());

            dt.SetValue("rscCode", resourceBlockStart, resources.Item1);
            dt.SetValue("rscName", resourceBlockStart, resources.Item2);
        }
        // Writes the operation header only when GetOperationsData found a new sequence, so each
        // operation shows one header above its resources.
        private void SetOperationsData(Tuple<int, String, String, String, int> operations, DataTable dt)
        {
            if (operationChanged)
            {
                dt.SetValue("operSeq", operationBlockStart, operations.Item1);
                dt.SetValue("operCode", operationBlockStart, operations.Item2);
                dt.SetValue("operName", operationBlockStart, operations.Item3);
                dt.SetValue("status", operationBlockStart, operations.Item4);
                dt.SetValue("totalTime", operationBlockStart, FormatTimeString(operations.Item5));
            }
        }
        // Writes the four cost rows of one resource, from resourceTimesBlockStart. Planned and
        // actual time in seconds is priced as hours times the hourly cost, fixed cost and variable
        // cost. Each row is added to the pRsc and aRsc sums, and costs are stored as text to the
        // company's price accuracy.
        private void SetResourceCostsData(List<ResourcesCosts> resourcesCosts, DataTable dt, CommonSetting cs, double actualQty)
        {
            var priceAccuracy = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetAdminInfo().PriceAccuracy;
            // With price accuracy 2 the format is "F2", so 12.345 is written as "12.35" in the
            // current culture.
            string amountFormat = string.Format("F{0}", priceAccuracy);
            int localRowCounter = resourceTimesBlockStart;
            var timeRowColor = Color.FromArgb(250, 235, 226);

            double totalPlannedResCost = 0;
            double totalPlannedResFixOhCost = 0;
            double totalPlannedResVarOhCost = 0;

            double totalActualResCost = 0;
            double totalActualResFixOhCost = 0;
            double totalActualResVarOhCost = 0;
            double timeToRecord = 0;
            int index = 0;
            foreach (var resourcesCost in resourcesCosts)
            {
                string displayTime = string.Empty;
                string displayActTime = string.Empty;
                var rate = resourcesCost.Rate;
                var numberOfResources = resourcesCost.NumberOfResources;
                cs.SetRowBackColor(++localRowCounter, timeRowColor.ToArgb());
                // Planned
                dt.SetValue("timeType", resourceTimesBlockStart, resourcesCost.TimeType);

                // A rate not beginning with f (any case) multiplies planned time by the number of
                // resources. For example, 1800 s times 2 resources at cost 40 gives 3600 s, which
                // is 40.
                if (!rate.StartsWith("f", StringComparison.OrdinalIgnoreCase))
                {
                    timeToRecord = ((double)resourcesCost.TotalTime) * numberOfResources;
                    totalPlannedResCost = CalculateResourceCost(timeToRecord, resourcesCost.Cost);
                    totalPlannedResFixOhCost = CalculateResourceCost(timeToRecord, resourcesCost.FixedCost);
                    totalPlannedResVarOhCost = CalculateResourceCost(timeToRecord, resourcesCost.VariableCost);
                    displayTime = FormatDisplayTime(TimeSpan.FromSeconds(resourcesCost.TotalTime));

                    dt.SetValue("time", resourceTimesBlockStart, displayTime);
                }
                else
                {
                    // A rate beginning with f uses the planned time as it is: 1800 s at cost 40
                    // gives 20.
                    timeToRecord = ((double)resourcesCost.TotalTime);
                    totalPlannedResCost = CalculateResourceCost(timeToRecord, resourcesCost.Cost);
                    totalPlannedResFixOhCost = CalculateResourceCost(timeToRecord, resourcesCost.FixedCost);
                    totalPlannedResVarOhCost = CalculateResourceCost(timeToRecord, resourcesCost.VariableCost);
                    displayTime = FormatDisplayTime(TimeSpan.FromSeconds(resourcesCost.TotalTime));

                    dt.SetValue("time", resourceTimesBlockStart, displayTime);
                }

                // The sums are added to once per time row and are reset only in the finally block
                // of SetResourceCosts.
                pRscCost += totalPlannedResCost;
                dt.SetValue("plnCost", resourceTimesBlockStart, totalPlannedResCost.ToString(amountFormat));
                pRscFixOHCost += totalPlannedResFixOhCost;
                dt.SetValue("plnFixCost", resourceTimesBlockStart, totalPlannedResFixOhCost.ToString(amountFormat));
                pRscVarOHCost += totalPlannedResVarOhCost;
                dt.SetValue("plnVarCost", resourceTimesBlockStart, totalPlannedResVarOhCost.ToString(amountFormat));

                // Actual
                double totalActResCost = 0;
                double totalActResFixOhCost = 0;
                double totalActResVarOhCost = 0;

                // Actual cost uses the recorded time alone in both branches, with no
                // multiplication by the number of resources.
                if (!rate.StartsWith("f", StringComparison.OrdinalIgnoreCase))
                {
                    timeToRecord = ((double)resourcesCost.RecordedTime);
                    totalActResCost = CalculateResourceCost(resourcesCost.RecordedTime, resourcesCost.Cost);
                    totalActResFixOhCost = CalculateResourceCost(resourcesCost.RecordedTime, resourcesCost.FixedCost);
                    totalActResVarOhCost = CalculateResourceCost(resourcesCost.RecordedTime, resourcesCost.VariableCost);
                    displayActTime = FormatDisplayTime(TimeSpan.FromSeconds(resourcesCost.RecordedTime));

                    dt.SetValue("actTime", resourceTimesBlockStart, displayActTime);
                }
                else
                {
                    timeToRecord = ((double)resourcesCost.RecordedTime);
                    totalActResCost = CalculateResourceCost(resourcesCost.RecordedTime, resourcesCost.Cost);
                    totalActResFixOhCost = CalculateResourceCost(resourcesCost.RecordedTime, resourcesCost.FixedCost);
                    totalActResVarOhCost = CalculateResourceCost(resourcesCost.RecordedTime, resourcesCost.VariableCost);
                    displayActTime = FormatDisplayTime(TimeSpan.FromSeconds(resourcesCost.RecordedTime));

                    dt.SetValue("actTime", resourceTimesBlockStart, displayActTime);
                }

                // Takes the same absolute time gap as in the times grid, using the display strings
                // built above.
                dt.SetValue("timeVar", resourceTimesBlockStart, GetTimeDiff(displayActTime, displayTime));
                
                aRscCost += totalActResCost;
                dt.SetValue("actCost", resourceTimesBlockStart, totalActResCost.ToString(amountFormat));
                aRscFixOHCost += totalActResFixOhCost;
                dt.SetValue("actFixCost", resourceTimesBlockStart, totalActResFixOhCost.ToString(amountFormat));
                aRscVarOHCost += totalActResVarOhCost;
                dt.SetValue("actVarCost", resourceTimesBlockStart, totalActResVarOhCost.ToString(amountFormat));

                // Each variance is actual minus planned. Grid columns 18, 19 and 20 are coloured
                // by the rounded sign at price accuracy, on the row after the DataTable index.
                var cost = totalActResCost - totalPlannedResCost;
                dt.SetValue("rscVar", resourceTimesBlockStart, cost.ToString(amountFormat));
                SetGridCellColor(totalActResCost,totalPlannedResCost, resourceTimesBlockStart, 18, cs, priceAccuracy);

                double fixCostVar = totalActResFixOhCost - totalPlannedResFixOhCost;
                dt.SetValue("rscFixVar", resourceTimesBlockStart, fixCostVar.ToString(amountFormat));
                SetGridCellColor(totalActResFixOhCost, totalPlannedResFixOhCost, resourceTimesBlockStart, 19, cs, priceAccuracy);

                double varCostVar = totalActResVarOhCost - totalPlannedResVarOhCost;
                dt.SetValue("rscVarVar", resourceTimesBlockStart, varCostVar.ToString(amountFormat));
                SetGridCellColor(totalActResVarOhCost, totalPlannedResVarOhCost, resourceTimesBlockStart, 20, cs, priceAccuracy);

                resourceTimesBlockStart++;
                index++;
            }
        }
        private void SetColumnLinkedButton(EditTextColumn column, string linkedObject)
        {
            column.LinkedObjectType = linkedObject;
        }

        // Returns the U_TCMaterial value of the first record for the item, warehouse and revision;
        // the recordset's memory is released whether or not the read succeeds.
        private double GetItemCost(string itemCode, string whsCode, string revCode)
        {
            CTRecordset rs = null;

            try
            {
                rs = (CTRecordset)new PlanningCostingDetailsQueries().GetItemCost(string.Empty, itemCode, whsCode, revCode);
                return ItemUtils.GetDoublePrcesision(rs.Fields.Item("U_TCMaterial").Value);
            }
            finally
            {
                if (rs != null)
                    rs.CleanMemory();
            }
        }

        // This counts only the child lines that have an item code.
        private int GetItemsCount(IManufacturingOrderItems manufacturingOrderItems)
        {
            int count = 0;
            foreach (IManufacturingOrderItems item in manufacturingOrderItems)
                if (!string.IsNullOrEmpty(item.U_ItemCode))
                    count++;
            return count;
        }
        // Each of these helpers reads the admin settings again through the company service when it
        // is called.
        private int GetPriceDecimalPlaces()
        {
            return CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetAdminInfo().PriceAccuracy;
        }
        private int GetAmountDecimalPlaces()
        {
            return CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetAdminInfo().AccuracyofQuantities;
        }
        private int GetQuantityPrecision()
        {
            return CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetAdminInfo().AccuracyofQuantities;
        }
        // Parses a header field as invariant-culture text; a value that does not parse raises
        // FormatException to the caller.
        private double GetFieldValue(Form form, string fieldName)
        {
            string fieldValue = form.DataSources.UserDataSources.Item(fieldName).ValueEx;
            try
            {
                return Convert.ToDouble(fieldValue, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (FormatException ex)
            {
                throw ex;
            }
        }
        // Returns the SeriesName text from the first record for the series number.
        private string GetManufacturingOrderSeriesNumber(int series)
        {
            CTRecordset recordSet = null;
            try
            {
                recordSet = (CTRecordset)new PlanningCostingDetailsQueries().GetSeriesName(string.Empty, series);
                return recordSet.Fields.Item("SeriesName").Value;
            }
            finally
            {
                if (recordSet != null)
                    recordSet.CleanMemory();
            }
        }
        // Builds four cost entries from four consecutive records, moving the recordset one record
        // after each. The query's time-type ordering fixes the order of the entries.
        private List<ResourcesCosts> GetResourcesCostsDataEx(CTRecordset rs)
        {
            List<ResourcesCosts> resourcesCostsList = new List<ResourcesCosts>();
            for (int i = 1; i <= 4; i++)
            {
                var resourcesCosts = new ResourcesCosts
                {
                    TimeType = rs.Fields.Item("TimeType").Value,
                    TotalTime = rs.Fields.Item("Total").Value,
                    RecordedTime = rs.Fields.Item("RecDuration").Value,
                    Cost = rs.Fields.Item("Cost").Value,
                    FixedCost = rs.Fields.Item("FixedCost").Value,
                    VariableCost = rs.Fields.Item("VariableCost").Value,
                    Rate = rs.Fields.Item("Rate").Value,
                    HasCycles = rs.Fields.Item("U_HasCycles").Value == "Y",
                    NumberOfResources = rs.Fields.Item("U_NrOfResources").Value,
                };
                resourcesCostsList.Add(resourcesCosts);
                // Moving forward here is what moves the outer walk on; the caller does not move
                // the recordset itself.
                rs.MoveNext();
            }

            return resourcesCostsList;
        }
        // Same four-record read as GetResourcesCostsDataEx, but it keeps the planned and recorded
        // dates and times for the times grid.
        private List<ResourcesTimes> GetResourcesTimesDataEx(CTRecordset rs)
        {
            List<ResourcesTimes> resourcesTimesList = new List<ResourcesTimes>();
            // Each resource has 4 rows
            for (int i = 1; i <= 4; i++)
            {
                var resourcesTimes = new ResourcesTimes
                {
                    TimeType = rs.Fields.Item("TimeType").Value,
                    TotalTime = rs.Fields.Item("Total").Value,
                    RecordedTime = rs.Fields.Item("RecDuration").Value,
                    StartDate = rs.Fields.Item("StartDate").Value,
                    RecorderStartDate = rs.Fields.Item("RecStartDate").Value,
                    StartTime = rs.Fields.Item("StartTime").Value,
                    RecordetStartTime = rs.Fields.Item("RecStartTime").Value,
                    EndDate = rs.Fields.Item("EndDate").Value,
                    RecorderdEndDate = rs.Fields.Item("RecEndDate").Value,
                    EndTime = rs.Fields.Item("EndTime").Value,
                    RecordedEndTime = rs.Fields.Item("RecEndTime").Value,
                    Rate = rs.Fields.Item("Rate").Value,
                    HasCycles = rs.Fields.Item("U_HasCycles").Value == "Y",
                    NumerOfResources = rs.Fields.Item("U_NrOfResources").Value,
                };
                resourcesTimesList.Add(resourcesTimes);
                rs.MoveNext();
            }

            return resourcesTimesList;
        }
        // Reads the current record without moving the recordset.
        private Tuple<string, string> GetResourcesData(CTRecordset rs)
        {
            var resourceCode = rs.Fields.Item("U_RscCode").Value;
            var resourceName = rs.Fields.Item("U_RscName").Value;
            return Tuple.Create(resourceCode, resourceName);
        }        
        // operationChanged depends on state kept between calls. It is set on the first record and
        // whenever the sequence differs from the stored one, and cleared otherwise.
        private Tuple<int, string, string, string, int> GetOperationsData(CTRecordset rs)
        {
            // Called on the first of a resource's four records, before the recordset moves
            // forward.
            var sequence = rs.Fields.Item("U_OprSequence").Value;
            if (operationSequence == 0)
            {
                operationSequence = sequence;
                operationChanged = true;
            }
            else
            {
                if(operationSequence != sequence)
                {
                    operationChanged = true;
                    operationSequence = sequence;
                }
                else
                {
                    operationChanged = false;
                }
            }            
            var operationCode = rs.Fields.Item("U_OprCode").Value;
            var operationName = rs.Fields.Item("U_OprName").Value;
            var operationStatus = rs.Fields.Item("Status").Value;
            // The Total of this first record is shown as the operation's total time in the header
            // row.
            var operationTotal = rs.Fields.Item("Total").Value;
            return Tuple.Create(sequence, operationCode, operationName, operationStatus, operationTotal);
        }
        // Single quotes are replaced with double quotes because these texts are put inside N'...'
        // literals in the query string, where a single quote would end the literal.
        private Tuple<string, string, string, string> GetTimeTypeTranslations()
        {
            var queueTimeTranslation = Translation.GetTranslatedMessage("DORBEFEN_PlanningCostingDetails_QueueTime").Replace('\'', '"');
            var setupTimeTranslation = Translation.GetTranslatedMessage("DORBEFEN_PlanningCostingDetails_SetupTime").Replace('\'', '"');
            var runTimeTranslation = Translation.GetTranslatedMessage("DORBEFEN_PlanningCostingDetails_RunTime").Replace('\'', '"');
            var stockTimeTranslation = Translation.GetTranslatedMessage("DORBEFEN_PlanningCostingDetails_StockTime").Replace('\'', '"');
            return Tuple.Create(queueTimeTranslation, setupTimeTranslation, runTimeTranslation, stockTimeTranslation);
        }
        private Tuple<string, string, string, string> GetStatusTranslations()
        {
            var notStartedStatusTranslation = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS").Replace('\'', '"');
            var startedStatusTranslation = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST").Replace('\'', '"');
            var onHoldStatusTranslation = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO").Replace('\'', '"');
            var finishedStatusTranslation = Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI").Replace('\'', '"');
            return Tuple.Create(notStartedStatusTranslation, startedStatusTranslation, onHoldStatusTranslation, finishedStatusTranslation);
        }
        // The DocEntry is passed on as the key for the planning costing query.
        private int GetSourceDocumentNumber(IManufacturingOrder udo)
        {
            return udo.DocEntry;
        }
        // Fetches the order stored under the manufacturing order form's key; the as cast gives
        // null when the stored resource has another type.
        public static IManufacturingOrder GetSourceUdo() => FormDataHolder.GetResource("DORBEFEN_ManufacOrd", "manufacturingOrderUdo") as IManufacturingOrder;
        private EditTextColumn GetGridColumnColumn(Grid grid, string columnId)
        {
            return grid.Columns.Item(columnId) as EditTextColumn;
        }
        // time is in seconds and resourceCost is per hour; 5400 s at 30 gives 1.5 × 30 = 45.
        private double CalculateResourceCost(double time, double resourceCost)
        {
            return time / 3600 * resourceCost;
        }
        // Counts how many DataTable rows the walk needs, adds them in one call and rewinds the
        // recordset. The count is one row per record, plus 2 per operation change and 1 per
        // resource-code change, plus 50 spare. For example, 12 records over resources A and B in
        // operation 10 and C in operation 20 give 12 + 2 + 1 + 1 + 50 = 66.
        private void InitializeDataTable(DataTable dt, CTRecordset rs)
        {
            // Sequence 0 means none seen yet, and the first sequence is stored without adding
            // rows.
            int lastElementIndex = 0;
            String _lastElementBlockDelimiterValue = string.Empty;
            int _rowCountOffset = 0;
            int rowCount = rs.RecordCount;

            while (!rs.EoF)
            {
                var sequence = rs.Fields.Item("U_OprSequence").Value;
                // An operation change adds two rows. It is detected once any sequence has been
                // stored.
                if (lastElementIndex != 0 && lastElementIndex != sequence)
                {
                    _rowCountOffset += 2;
                    lastElementIndex = sequence;
                }
                else if (lastElementIndex == 0)
                {
                    lastElementIndex = sequence;
                }

                var lastElementReceived = rs.Fields.Item("U_RscCode").Value;
                // Resource changes are found by a change in U_RscCode alone, even when the
                // operation stays the same.
                if (!string.IsNullOrEmpty(_lastElementBlockDelimiterValue) &&
                    !_lastElementBlockDelimiterValue.Equals(lastElementReceived))
                {
                    _rowCountOffset += 1;
                    _lastElementBlockDelimiterValue = lastElementReceived;
                }
                else if (string.IsNullOrEmpty(_lastElementBlockDelimiterValue))
                {
                    _lastElementBlockDelimiterValue = lastElementReceived;
                }

                rs.MoveNext();
            }

            // The spare rows cover header and resource rows that the offsets do not count.
            var totalRowCount = rowCount + _rowCountOffset + 50;
            dt.Rows.Add(totalRowCount);

            rs.MoveFirst();
        }
        // Returns the marker plus 4 without changing the value passed by ref.
        private int MoveToNextBlockMarker(ref int blockMarker)
        {
            return blockMarker + 4;
        }
        // Calls the DORBEFEN_PlanningCostingDetails table function with the DocEntry and eight
        // translated texts. Results are ordered by operation sequence and line, with time types Q,
        // S, R and L ranked 1 to 4. That ordering gives the four consecutive records per resource
        // that both grid walks read.
        private CTRecordset GetPlanningCostingData(int docEntry)
        {
            var statusTranslations = GetStatusTranslations();
            var timeTypeTranslations = GetTimeTypeTranslations();

            var recordSet = QueryManager.CreateRecordset(string.Empty);
            // The translated texts are put into the query text directly, which is why
            // GetStatusTranslations and GetTimeTypeTranslations replace single quotes.
            string query = String.Format(@"SELECT * FROM " + @"""DORBEFEN_PlanningCostingDetails""('{0}', N'{1}', N'{2}', N'{3}', N'{4}', N'{5}', N'{6}', N'{7}', N'{8}') ORDER BY " + @"""DocEntry"", ""U_OprSequence"", ""U_LineNum"", CASE ""TimeTypeCode"" WHEN N'Q' THEN 1 WHEN N'S' THEN 2 WHEN N'R' THEN 3 WHEN N'L' THEN 4 END", docEntry, statusTranslations.Item1, statusTranslations.Item2, statusTranslations.Item3, statusTranslations.Item4, timeTypeTranslations.Item1, timeTypeTranslations.Item2, timeTypeTranslations.Item3, timeTypeTranslations.Item4);
            recordSet.DoQuery(query);

            return recordSet;
        }
        // Zero seconds gives an empty cell; other values use the same hours-over-24 format as
        // FormatDisplayTime.
        private static string FormatTimeString(double timeValue)
        {
            if (timeValue == 0)
                return string.Empty;

            var ts = TimeSpan.FromSeconds(timeValue);
            return string.Format("{0}:{1:D2}:{2:D2}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
        }
        // Days are folded into hours so long times stay readable: 93784 s (1 day, 2 h, 3 min, 4 s)
        // gives "26:03:04".
        private static string FormatDisplayTime(TimeSpan time)
        {           
            return string.Format("{0}:{1:D2}:{2:D2}", time.Days * 24 + time.Hours, time.Minutes, time.Seconds);
        }
        // Joins a date with a time stored as an HHMM integer. A null date or any date in the year
        // 1899 gives an empty string.
        private static string FormatDateTimeString(object _startDate, object _startTime)
        {
            if (_startDate == null)
                return string.Empty;

            if (((DateTime)_startDate).Year == 1899)
                return string.Empty;

            DateTime startDate = (DateTime)_startDate;
            // For example, 1345 gives 45 minutes and (1345 - 45) / 100 = 13 hours, so 13:45:00 on
            // the given date.
            var _tmpStartTime = Convert.ToInt32(_startTime);
            var _startTimeMinutes = _tmpStartTime % 100;
            var _startTimeHours = (_tmpStartTime - _startTimeMinutes) / 100;
            var dateTimeResult = new DateTime(startDate.Year, startDate.Month, startDate.Day, _startTimeHours, _startTimeMinutes, 0);

            if (dateTimeResult == DateTime.MinValue || dateTimeResult == DateTime.MaxValue)
                return string.Empty;

            // The date-time format comes from the configuration entry under an empty key and is
            // applied with invariant culture.
            return dateTimeResult.ToString(API.Configuration.ConfigurationHolder.Configuration[string.Empty].DateTimeFomrat, System.Globalization.CultureInfo.InvariantCulture);
        }

        // An item line counts as a semi-good when the IsSemiGood query returns at least one record
        // for its item and revision.
        private bool IsSemiGood(IManufacturingOrderItems item)
        {
            CTRecordset rs = null;
            try
            {
                rs = (CTRecordset)new PlanningCostingDetailsQueries().IsSemiGood(string.Empty, item.U_ItemCode, item.U_Revision);

                if(rs.RecordCount == 0 || rs.RecordCount < 0)
                    return false;
                return true;
            }
            finally
            {
                if (rs != null)
                    rs.CleanMemory();
            }
        }
        #endregion

        internal class Controls
        {
            internal class OperationTimes
            {
            }
            internal class MaterialCosts
            {
            }
            internal class ResourceCosts
            {
            }
        }
    }
}
