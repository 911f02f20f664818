/*
 * Fills the order recommendation form from a list of MRP recommendations. Each recommendation
 * becomes one row of the form's OrdRecDT data table, with quantities and prices worked out by
 * order type, and the table is then loaded into matrix "3". TransferData drives the work: it calls
 * GetManfacturingOrderPrice for W rows, SetMatrixColumns for choose-from-list links and sorting,
 * and SetUserDataSources, which uses GetHorizonPlanningValue, for the header fields. The
 * LocalCurrency and UseSapDeterminedPriceForPurchase members are shared state reset at the start
 * of each TransferData call. GetRecommendationsQuery separately turns the user's filter conditions
 * into query parameters and a conditions block inserted into the recommendations query text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.Models.SAP;
using CylaLia.ProcessForce.UI.Events.SAP.MRP.OrderRecommendation;
using SAPbouiCOM;
using System.Globalization;
using CylaLia.ProcessForce.API.Tools.Converters;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal partial class OrderRecommendationDataTransferer
    {
        /// <summary>
        /// Returns 1001 when the list is empty and 0 once all rows are written and the form is set
        /// up; exceptions are rethrown. conditions must hold a "Scenario" key, which is read only
        /// after the rows are loaded.
        /// </summary>
        public int TransferData(Form form, Dictionary<string, string> conditions, List<Mrp25Recommendation> recommendations)
        {
            try
            {
                // Set before the loop because every purchase row compares its vendor currency
                // against it, and W rows are priced in it.
                LocalCurrency = GetLocalCurrency();
                InternalDoubleConverter.RefreshSeparators();

                UseSapDeterminedPriceForPurchase = UseSapDeterminedPrice();
                
                var dataSource = form.DataSources;
                var dataTables = dataSource.DataTables;
                var dataTable = dataTables.Item("OrdRecDT");
                var dataRows = dataTable.Rows;

                var items = form.Items;
                var item = items.Item("3");
                var matrix = item.Specific as Matrix;
                // The inner try exists so the finally below unfreezes the form and releases every
                // COM object taken above, even on the early 1001 return or an exception.
                try
                {
                    form.Freeze(true);
                    StaticPriceCurrencyConverter.RefreshConfiguration("");

                    // The check sits after Freeze so the empty case still goes through the
                    // finally; no rows are added and the matrix is not loaded.
                    if (recommendations.Count == 0) return 1001;

                    // rowIndex is 1-based: data table rows are addressed as rowIndex - 1, while
                    // column "0" stores the 1-based number, so the first recommendation lands in
                    // row 0 with number 1.
                    var rowIndex = 1;
                    foreach (Mrp25Recommendation recommendation in recommendations)
                    {
                        // Add appends an empty row that the SetValue calls below fill at index
                        // rowIndex - 1.
                        dataRows.Add();
                        dataTable.SetValue("0", rowIndex - 1, rowIndex);
                        dataTable.SetValue("RecId", rowIndex - 1, recommendation.RecommendationId);
                        dataTable.SetValue("8", rowIndex - 1, recommendation.OrderType);
                        dataTable.SetValue("7", rowIndex - 1, recommendation.ItemCode);
                        dataTable.SetValue("6", rowIndex - 1, recommendation.ItemName);
                        dataTable.SetValue("RevCodeCol", rowIndex - 1, recommendation.RevisionCode);
                        dataTable.SetValue("RevNameCol", rowIndex - 1, recommendation.RevisionName);
                        dataTable.SetValue("3", rowIndex - 1, recommendation.DueDate);
                        // OrgDueDaT receives the same due date as column "3" at load time.
                        dataTable.SetValue("OrgDueDaT", rowIndex - 1, recommendation.DueDate);
                        dataTable.SetValue("12", rowIndex - 1, recommendation.VendorCode);
                        dataTable.SetValue("11", rowIndex - 1, recommendation.VendorName);
                        dataTable.SetValue("BaseUomQty", rowIndex-1,recommendation.InventoryQuantity);
                        dataTable.SetValue("5", rowIndex - 1, recommendation.RecommendedQuantity);
                        dataTable.SetValue("1470002016", rowIndex - 1, recommendation.RecommendedUoMCode);
                        dataTable.SetValue("4", rowIndex - 1, recommendation.RecommendedUoMName);
                        dataTable.SetValue("DefUnitGrp", rowIndex - 1, recommendation.UoMBaseGroupId);
                        dataTable.SetValue("1250002012", rowIndex  -1, recommendation.FromWarehouseCode);
                        dataTable.SetValue("9", rowIndex - 1, recommendation.ToWarehouseCode);
                        dataTable.SetValue("DueTime", rowIndex - 1, "00:00");
                        // NewMrpQty is the inventory quantity not yet covered by already created
                        // quantity, e.g. 100 inventory and 30 already created gives 70.
                        dataTable.SetValue("NewMrpQty", rowIndex- 1, recommendation.InventoryQuantity - recommendation.AlreadyCreatedQuantity);
                        if (recommendation.OrderType == "R" || recommendation.OrderType == "P" || recommendation.OrderType == "Q")
                        {

                            // With no UoM group, or group "-1", column "18" takes the inventory
                            // quantity itself; otherwise it takes the purchase-to-base conversion
                            // factor. For example group "-1" with InventoryQuantity 40 writes 40.
                            var invUoMQtyToBase = string.IsNullOrEmpty(recommendation.UoMBaseGroupId) || recommendation.UoMBaseGroupId == "-1"
                                ? recommendation.InventoryQuantity
                                : recommendation.PurchaseUoMQtyToBaseUoMQty;

                            dataTable.SetValue("18", rowIndex - 1, invUoMQtyToBase);

                            // The vendor price is scaled by the purchase-to-base factor, e.g.
                            // price 2.5 with factor 12 gives 30, and passed to the converter as a
                            // "value currency" string.
                            var vendorPricexPurchaseUoMQty = recommendation.VendorPrice * recommendation.PurchaseUoMQtyToBaseUoMQty;
                            // UoM x QTY_PurchasePrice
                            var result = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", vendorPricexPurchaseUoMQty, recommendation.VendorCurrency));
                            // On a failed conversion the four price columns stay unset for this
                            // row, while the net price below is still attempted.
                            if (result.Success)
                            {
                                dataTable.SetValue("10000023", rowIndex - 1, result.Price); // vendor price
                                dataTable.SetValue("CurCode", rowIndex - 1, result.CurrencyCode); // vendor currency
                                dataTable.SetValue("UnitPrice", rowIndex - 1, result.ConvertedValue); //for line total
                                dataTable.SetValue("AftDisCur", rowIndex - 1, result.ConvertedValue);
                            }

                            var newCurrency = recommendation.VendorCurrency;
                            var curRatio = 1.0;

                            // When the vendor currency differs from local currency, the net price
                            // is expressed in local currency using the ratio for the due date;
                            // otherwise ratio 1 keeps the vendor currency.
                            if (recommendation.VendorCurrency != LocalCurrency)
                            {
                                newCurrency = LocalCurrency;
                                curRatio = GetCurrencyRatio(recommendation.VendorCurrency, recommendation.DueDate);
                            }

                            // Net price multiplies vendor price, currency ratio, purchase-to-base
                            // factor and recommended quantity: price 2.5, ratio 1, factor 12 and
                            // quantity 10 give 300 in the chosen currency, stored in column "16".
                            var result2 = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", recommendation.VendorPrice * curRatio * recommendation.PurchaseUoMQtyToBaseUoMQty * recommendation.RecommendedQuantity, newCurrency));
                            if (result2.Success)
                            {
                                dataTable.SetValue("16", rowIndex - 1, result2.ConvertedValue); //NetPriceSC
                            }
                            // Purchase END
                        }

                        else if (recommendation.OrderType == "W") // Manufacturing Order
                        {
                            // Manufacturing rows always put the inventory-to-base factor in column
                            // "18", unlike the purchase branch. Rows whose order type is none of
                            // R, P, Q or W get no column "18" or price values at all.
                            dataTable.SetValue("18", rowIndex - 1, recommendation.InventoryUoMQtyToBaseUoMQty);

                            // The price is 0 when the query finds no row or an unparseable value,
                            // and it is always quoted in local currency.
                            var orderPrice = GetManfacturingOrderPrice(recommendation.ItemCode, recommendation.RevisionCode,
                                recommendation.ToWarehouseCode);
                            var mopResult = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", orderPrice, LocalCurrency));

                            if (mopResult.Success)
                            {
                                dataTable.SetValue("10000023", rowIndex - 1, mopResult.Price); // vendor price
                                dataTable.SetValue("CurCode", rowIndex - 1, mopResult.CurrencyCode); // vendor currency
                                dataTable.SetValue("UnitPrice", rowIndex - 1, mopResult.ConvertedValue); //for line total
                                dataTable.SetValue("AftDisCur", rowIndex - 1, mopResult.ConvertedValue);
                            }

                            // Net price for W rows multiplies the order price by InventoryQuantity
                            // rather than RecommendedQuantity, e.g. price 5 and quantity 4 give
                            // 20.
                            var result = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", orderPrice * recommendation.InventoryQuantity, LocalCurrency));
                            if (result.Success)
                            {
                                dataTable.SetValue("16", rowIndex - 1, result.ConvertedValue); //NetPriceSC
                            }
                        }

                        rowIndex++;
                    }

                    // Runs only after every row exists: combo boxes are initialised before
                    // LoadFromDataSourceEx copies the data table into the matrix, and the column,
                    // cell, series and consolidation setup that follows acts on the loaded matrix.
                    OrderRecommendationEventHandler.InitializeColumnComboBoxes(form);

                    matrix.LoadFromDataSourceEx();

                    SetMatrixColumns(matrix);

                    OrderRecommendationEventHandler.EnableDisableCells(form, -1);

                    OrderRecommendationEventHandler.SetSeriesComboBoxes(form);

                    OrderRecommendationEventHandler.SetConsolidationUserDataSources(form);

                    // A missing "Scenario" key throws KeyNotFoundException here, after the matrix
                    // is already loaded; the catch below wraps and rethrows it.
                    SetUserDataSources(dataSource, conditions["Scenario"]);

                    form.EnableFormatSearch();

                    return 0;
                }
                catch (System.Exception ex)
                {
                    throw new System.Exception(ex.Message, ex);
                }
                finally
                {
                    // Unfreezing comes first so the form is redrawn before any release runs; the
                    // COM wrappers are then released roughly in reverse order of acquisition.
                    form.Freeze(false);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Links six columns to choose-from-list objects by UID and alias, then makes every column
        /// title sortable except column "2". Each COM object is released in a finally as soon as it
        /// is no longer needed.
        /// </summary>
        private void SetMatrixColumns(Matrix matrix)
        {
            var columns = matrix.Columns;
            try
            {
                var itemCodeCol = columns.Item("7");
                var vendorCodeCol = columns.Item("12");
                var warehouseCodeCol = columns.Item("9");
                var revCodeCol = columns.Item("RevCodeCol");
                var blkPOCol = columns.Item("1980002022");
                var fromWhsCol = columns.Item("1250002012");
                try
                {
                    itemCodeCol.ChooseFromListUID = "CFL_ItemCodes";
                    itemCodeCol.ChooseFromListAlias = "ItemCode";

                    vendorCodeCol.ChooseFromListUID = "1";
                    vendorCodeCol.ChooseFromListAlias = "CardCode";

                    warehouseCodeCol.ChooseFromListUID = "2";
                    warehouseCodeCol.ChooseFromListAlias = "WhsCode";

                    revCodeCol.ChooseFromListUID = "4";
                    revCodeCol.ChooseFromListAlias = "U_Revision";

                    blkPOCol.ChooseFromListUID = "CFL_BlanketAgreement";
                    blkPOCol.ChooseFromListAlias = "AbsID";

                    fromWhsCol.ChooseFromListUID = "CFL_FromWarehouse";
                    fromWhsCol.ChooseFromListAlias = "WhsCode";
                }
                finally
                {
                    Memory.ReleaseComObject(fromWhsCol);
                    Memory.ReleaseComObject(blkPOCol);
                    Memory.ReleaseComObject(revCodeCol);
                    Memory.ReleaseComObject(warehouseCodeCol);
                    Memory.ReleaseComObject(vendorCodeCol);
                    Memory.ReleaseComObject(itemCodeCol);
                }

                var columnsCount = columns.Count;
                // Columns are walked by zero-based index. Column "2" is skipped, but its wrapper
                // is still released because continue leaves through the enclosing finally.
                for (var i = 0; i < columnsCount; i++)
                {
                    var column = columns.Item(i);
                    try
                    {
                        if (column.UniqueID == "2")
                        {
                            continue;
                        }

                        var columnTitle = column.TitleObject;
                        try
                        {
                            columnTitle.Sortable = true;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(columnTitle);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(column);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(columns);
            }
        }

        /// <summary>
        /// Runs the manufacturing order price query and reads TCTotal from the first row. An empty
        /// warehouse code is sent as "ALL"; no rows, or a value that does not parse with invariant
        /// culture, gives 0.
        /// </summary>
        private double GetManfacturingOrderPrice(string itemCode, string revCode, string whsCode = "")
        {
            var queryManager = new QueryManager();
            queryManager.CommandText = Mrp25Queries.GetManufacturingOrderPrice;
            queryManager.AddParameter("ItemCode", itemCode);
            queryManager.AddParameter("RevCode", revCode);
            queryManager.AddParameter("WhsCode", string.IsNullOrEmpty(whsCode) ? "ALL" : whsCode);

            using (var resultRecordset = queryManager.Execute())
            {
                if (resultRecordset.RecordCount == 0) return 0;

                string result = resultRecordset.Fields.Item("TCTotal").Value.ToString();
                try
                {
                    return Convert.ToDouble(result, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    return 0;
                }
            }
        }

        private string GetHorizonPlanningValue(string scenarioCode)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OSCE";
            queryManager.SetSimpleResultFields("U_StartDate", "U_EndDate");
            queryManager.SetSimpleWhereFields("Code");

            using (var resultRecordset = queryManager.ExecuteSimpleParameters("", scenarioCode))
            {
                if (resultRecordset.RecordCount == 0) return "";

                DateTime startDate = resultRecordset.Fields.Item("U_StartDate").Value;
                DateTime endDate = resultRecordset.Fields.Item("U_EndDate").Value;

                return string.Format("{0} - {1}", startDate.ToString("dd-MM-yy"), endDate.ToString("dd-MM-yy"));
            }
        }

        /// <summary>
        /// Marks the form with IsNewMrp "Y", fills PlanHor with the scenario horizon, and fills
        /// Calculated with the current local time as "yyyy-MM-dd   HH:mm".
        /// </summary>
        private void SetUserDataSources(DataSource ds, string scenarioCode)
        {
            var userDataSources = ds.UserDataSources;
            var planHorDS = userDataSources.Item("PlanHor");
            var calculatedDS = userDataSources.Item("Calculated");
            var isNewMrpDS = userDataSources.Item("IsNewMrp");

            try
            {
                isNewMrpDS.ValueEx = "Y";
                planHorDS.ValueEx = GetHorizonPlanningValue(scenarioCode);
                calculatedDS.ValueEx = DateTime.Now.ToString("yyyy-MM-dd   HH:mm");
            }
            finally
            {
                Memory.ReleaseComObject(isNewMrpDS);
                Memory.ReleaseComObject(calculatedDS);
                Memory.ReleaseComObject(planHorDS);
                Memory.ReleaseComObject(userDataSources);
            }
        }

        /// <summary>
        /// Chooses the MSSQL or HANA query text, gives the query manager the scenario, item range,
        /// vendor range, order type and groups as parameters and fills in the extra conditions block.
        /// </summary>
        private static string GetRecommendationsQuery(Dictionary<string, string> conditions, QueryManager queryManager)
        {
            // The query text is a format template whose {0} placeholder receives the conditions
            // block built below.
            var query = ConnectionHolder.DbType == DatabaseType.MSSQL ? Mrp25Queries.GetRecommendations : Mrp25Queries.GetRecommendationsHANA;

            var orderType = conditions["OrderType"]; //OT
            var itemGrp = conditions["ItemGrp"]; //IG
            var vendorGrp = conditions["VendorGrp"]; //VG
            // All eight filter values are sent as parameters whatever branch follows; each key
            // must exist in conditions or the indexer throws.
            foreach (var name in new[] { "OrderType", "Scenario", "ItemFrom", "ItemTo", "ItemGrp", "VendorFrom", "VendorTo", "VendorGrp" })
            {
                queryManager.AddParameter(name, conditions[name]);
            }

            // For "All" no order type condition is added, only each group condition whose value is
            // set and not "ALL". For example itemGrp "ALL" and vendorGrp "5" append only the
            // vendor group condition.
            if (orderType == "All")
            {
                var conditionsBuilder = new StringBuilder();
                if (!string.IsNullOrEmpty(itemGrp) && itemGrp != "ALL")
                {
                    conditionsBuilder.AppendLine(Mrp25Queries.ItemGroupCondition);
                }
                if (!string.IsNullOrEmpty(vendorGrp) && vendorGrp != "ALL")
                {
                    conditionsBuilder.AppendLine(Mrp25Queries.VendorGroupCondition);
                }
                return string.Format(query, conditionsBuilder.ToString());
            }

            // For these two order types, the vendor range parameters get empty strings and there
            // is no vendor group condition, so vendor filters are ignored.
            if (orderType == "DORBEFEN_ManufacOrd" || orderType == "1250000001")
            {
                var conditionsBuilder = new StringBuilder();
                conditionsBuilder.AppendLine(Mrp25Queries.OrderTypeCondition);
                if (!string.IsNullOrEmpty(itemGrp) && itemGrp != "ALL")
                {
                    conditionsBuilder.AppendLine(Mrp25Queries.ItemGroupCondition);
                }
                queryManager.AddParameter("VendorFrom", "");
                queryManager.AddParameter("VendorTo", "");
                return string.Format(query, conditionsBuilder.ToString());
            }

            // Any other order type gets the order type condition plus each group condition that is
            // set and not "ALL".
            var conditionsBuilder1 = new StringBuilder();
            conditionsBuilder1.AppendLine(Mrp25Queries.OrderTypeCondition);
            if (!string.IsNullOrEmpty(itemGrp) && itemGrp != "ALL")
            {
                conditionsBuilder1.AppendLine(Mrp25Queries.ItemGroupCondition);
            }
            if (!string.IsNullOrEmpty(vendorGrp) && vendorGrp != "ALL")
            {
                conditionsBuilder1.AppendLine(Mrp25Queries.VendorGroupCondition);
            }
            return string.Format(query, conditionsBuilder1.ToString());
        }
    }
}
