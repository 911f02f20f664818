/*
 * Helpers for the MRP order recommendation form's event handler. One method queries the blanket
 * agreement IDs that fit a business partner, date, item and quantity, and another turns such an ID
 * list into a SAP UI condition set for a choose-from-list. A counter tallies orders flagged for
 * creation. A per-row method sets which cells of matrix "3" are editable from the row's order type
 * and default group code, then reloads the matrix from its data table, releasing the COM objects
 * it fetched in a finally block.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.Validators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Get conditions definition for choose form
        /// </summary>
        /// <param name="cfl">Choose from list</param>
        /// <param name="agreements">list of agreements to choose</param>
        /// <returns>set of conditions</returns>
        private Conditions GetBlanketAgreementsConditions(SAPbouiCOM.ChooseFromList cfl, List<int> agreements)
        {
            try
            {
                // Builds one AbsID equality condition per agreement, joined by OR and wrapped in
                // an extra outer bracket; for IDs [5, 7, 9] the result reads ((AbsID=5) OR
                // (AbsID=7) OR (AbsID=9)). A one-item list gets two opening and two closing
                // brackets on the same condition, and an empty list returns an empty condition
                // set.
                Conditions conditions = new Conditions();
                for (int i = 0; i < agreements.Count; i++)
                {
                    Condition condition = conditions.Add();
                    if (i == 0)
                    {
                        // The first condition opens both the outer group and its own term.
                        condition.BracketOpenNum = 2; // Double parenthesis
                    }
                    else
                    {
                        condition.BracketOpenNum = 1; // Single parenthesis
                    }
                    condition.Alias = "AbsID";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = agreements[i].ToString();
                    // Only the last condition closes the outer group and has no relationship;
                    // every earlier one is followed by OR.
                    if (i == agreements.Count - 1)
                    {
                        condition.BracketCloseNum = 2; // Double parenthesis
                    }
                    else
                    {
                        condition.BracketCloseNum = 1; // Single parenthesis
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                }
                return conditions;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with a prefixed message, keeping the original exception
                // as the inner exception.
                throw new Exception(string.Format("Conditions setting failure: {0}", ex.Message), ex);
            }
        }
        /// <summary>
        /// Method returns list of agreements that pass in parameter fit condition.
        /// </summary>
        /// <param name="bpCode">Business partner code</param>
        /// <param name="date">Date</param>
        /// <param name="itemCode">Item code</param>
        /// <param name="quantity">Quantity</param>
        /// <returns>List of selected agreemenst</returns>
        private List<int> GetBlanketAgreements(string bpCode, DateTime date, string itemCode, double quantity)
        {
            List<int> agreements = new List<int>();
            CTRecordset recordset = new MRPBaseQueries().GetBlanketAgreements("", bpCode, date, itemCode, quantity);
            try
            {
                // With no matching records the empty list is returned at once; the finally block
                // still cleans up the recordset.
                int count = recordset.RecordCount;
                if (count == 0)
                {
                    return agreements;
                }
                for (int i = 0; i < count; i++)
                {
                    // Reads AbsID from the current record and then advances, so each of the count
                    // records is read once, in order.
                    agreements.Add(recordset.Fields.Item("AbsID").Value);
                    recordset.MoveNext();
                }
                return agreements;
            }
            finally
            {
                // Runs on every exit path, including the early return and any exception thrown
                // while reading.
                recordset.CleanMemory();
            }
        }
        /// <summary>
        /// Calculates number of documents (Manufacturing Orders, Purchase Orders, Stock Transfers) that should be created.
        /// </summary>
        /// <param name="orders">List of documents to create</param>
        /// <returns>quantity of documents to create</returns>
        private int GetNoOfDocumentsToCreate(List<OrderData> orders)
        {
            // Only orders whose Create flag is set are counted; an empty list gives zero.
            int docs = 0;
            foreach (OrderData order in orders)
            {
                if (order.Create)
                {
                    docs++;
                }
            }
            return docs;
        }
        /// <summary>
        /// Sets "from warehouse" filed content inside the matrix for particular row.
        /// </summary>
        /// <param name="form">Order Recommendation Form</param>
        /// <param name="rowNo">Row number</param>
        private void SetFromWarehouseColumn(Form form, int rowNo)
        {
            Items items = form.Items;
            Item itemRecommendationGrid = items.Item("3");
            Matrix recommendationGrid = itemRecommendationGrid.Specific as Matrix;
            CommonSetting commonSetting = recommendationGrid.CommonSetting;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dtRecommendation = dataTables.Item("OrdRecDT");
            try
            {
                int colQuantity = OrderRecommendationDataTransferer.GetColumnIndex("1250002012",recommendationGrid); //Quantity
                int colUOM = OrderRecommendationDataTransferer.GetColumnIndex("12",recommendationGrid); //UOM
                int colFromWarehouse = OrderRecommendationDataTransferer.GetColumnIndex("1470002016",recommendationGrid); //From warehouse
                int colStartDate = OrderRecommendationDataTransferer.GetColumnIndex("4",recommendationGrid); //StartDate
                int colEndDate = OrderRecommendationDataTransferer.GetColumnIndex("18",recommendationGrid); //EndDate
                // Pushes the matrix contents into the data table first, so the order type and
                // default group code are read from the current user edits. Data table rows are
                // zero-based while matrix rows start at 1, hence rowNo-1.
                recommendationGrid.FlushToDataSource();
                OrderType orderType = GetOrderType(dtRecommendation, rowNo-1);
                // Quantity is locked only for inventory transfer requests, and UOM only for
                // manufacturing orders.
                commonSetting.SetCellEditable(rowNo, colQuantity, orderType!=OrderType.InventoryTransferRequest);
                commonSetting.SetCellEditable(rowNo, colUOM, orderType!= OrderType.ManufacturingOrder);
                // For manufacturing orders and inventory transfer requests, the from warehouse,
                // start date and end date cells are all read-only.
                if (orderType == OrderType.ManufacturingOrder || orderType == OrderType.InventoryTransferRequest)
                {
                    commonSetting.SetCellEditable(rowNo, colFromWarehouse, false);
                    commonSetting.SetCellEditable(rowNo, colStartDate, false);
                    commonSetting.SetCellEditable(rowNo, colEndDate, false);
                }
                else
                {
                    string defaultGroupCode = GetDefaultGroupCode(form, rowNo-1);
                    // With no default group code (null, empty or "-1"), the from warehouse is
                    // locked and the dates are editable; with a group code this is reversed.
                    if (string.IsNullOrEmpty(defaultGroupCode) || defaultGroupCode=="-1")
                    {
                        commonSetting.SetCellEditable(rowNo, colFromWarehouse, false);
                        commonSetting.SetCellEditable(rowNo, colStartDate, true);
                        commonSetting.SetCellEditable(rowNo, colEndDate, true);
                    }
                    else
                    {
                        commonSetting.SetCellEditable(rowNo, colFromWarehouse, true);
                        commonSetting.SetCellEditable(rowNo, colStartDate, false);
                        commonSetting.SetCellEditable(rowNo, colEndDate, false);
                    }
                }
                // Updates the unit of measure data in the data table row, then reloads the matrix
                // so it shows the updated values.
                SetUnitOfMeasureData(dtRecommendation, rowNo - 1);
                recommendationGrid.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Releases the COM objects fetched at the top of the method, even when a step
                // above throws.
                Memory.ReleaseComObject(dtRecommendation, dataTables, dataSource);
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(recommendationGrid);
                Memory.ReleaseComObject(itemRecommendationGrid);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
