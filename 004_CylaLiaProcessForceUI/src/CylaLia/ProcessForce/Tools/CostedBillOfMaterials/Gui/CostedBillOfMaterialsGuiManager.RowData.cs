/*
 * Builds the rows of the costed bill of materials grid as column-to-value string dictionaries,
 * turns them into DataTable XML, and loads that XML into the form's "DataDt" table. LoadData
 * writes the root row from GetRowData, reads the batch size, calculation type and UseFGBS flag
 * from user data sources, and passes the growing XML string and the row counters by reference to
 * another LoadData overload. The four GetRow*Data methods build resource rows for queue, run,
 * setup and stock time. Each one picks between dynamic costs, scaled by parent quantity, and
 * precomputed static costs. The ConvertTimeToHourFormat overloads render time as h:mm:ss.fff.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    partial class CostedBillOfMaterialsGuiManager
    {
        /// <summary>
        /// Builds one grid row for a resource's queue time. RowNo is one-based, Type is always
        /// ResourceDetails, and RevCode holds the QueueTimeName label in place of a revision code.
        /// The dynamic flag decides both how the cost is obtained and how the Quantity time is
        /// derived from it.
        /// </summary>
        Dictionary<string, string> GetRowQueueData(Resource resource, Operation operation, int rowNo, double batchSize, double parentQty, double yield, bool isDynamic)
        {
            var row = new Dictionary<string, string>();
            row.Add("RowNo", (rowNo + 1).ToString());
            row.Add("Hidden", resource.IsHidden ? "Y" : "N");
            row.Add("Guid", resource.Guid);
            row.Add("ParGuid", resource.ParentGuid);
            row.Add("Type", ItemType.ResourceDetails.ToString());
            row.Add("RevCode", QueueTimeName);
            // Dynamic mode costs the queue for the given batch size, operation and yield, then
            // multiplies by parentQty. Static mode takes the static value unscaled. This cost is
            // then passed as ConvertTimeToHourFormat's rowValue, with the hourly rate as its
            // divisor. For example, a dynamic cost of 50 at a queue rate of 25 gives 2 hours,
            // shown as "2:00:00.000".
            var cost = isDynamic ? resource.GetAtlQueueCosts(batchSize, operation, yield, isDynamic) * parentQty : resource.GetStaticAtlQueueCosts();
            row.Add("Quantity", ConvertTimeToHourFormat(resource.QueueTimeInSeconds, cost, resource.Costing.QueueHourlyRate, isDynamic));
            // AtlRes holds the same cost in both branches. Only the fixed and variable overhead
            // cells differ, and in dynamic mode they are scaled by parentQty like the total.
            if (isDynamic)
            {
                row.Add("AtlRes", ConvertToDataTablePriceString(cost, true));
                row.Add("AtlFix", ConvertToDataTablePriceString(resource.GetFixedQueueCosts(batchSize, operation, yield, isDynamic) * parentQty, true));
                row.Add("AtlVar", ConvertToDataTablePriceString(resource.GetVariableQueueCosts(batchSize, operation, yield, isDynamic) * parentQty, true));
            }
            else
            {
                row.Add("AtlRes", ConvertToDataTablePriceString(cost, true));
                row.Add("AtlFix", ConvertToDataTablePriceString(resource.GetStaticFixedQueueCosts(), true));
                row.Add("AtlVar", ConvertToDataTablePriceString(resource.GetStaticVariableQueueCosts(), true));
            }
            return row;
        }
        /// <summary>
        /// Builds the run-time row with the same layout as the queue row. The difference is that
        /// the run cost methods also take resource.RunRate and parentQty as arguments.
        /// </summary>
        Dictionary<string, string> GetRowRunData(Resource resource, Operation operation, int rowNo, double batchSize, double parentQty, double yield, bool isDynamic)
        {
            var row = new Dictionary<string, string>();
            row.Add("RowNo", (rowNo + 1).ToString());
            row.Add("Hidden", resource.IsHidden ? "Y" : "N");
            row.Add("Guid", resource.Guid);
            row.Add("ParGuid", resource.ParentGuid);
            row.Add("Type", ItemType.ResourceDetails.ToString());
            row.Add("RevCode", RunTimeName);
            // In dynamic mode parentQty goes into the run cost calculation and also multiplies its
            // result, so any change here must keep both uses in step with GetFixedRunCosts and
            // GetVariableRunCosts.
            var cost = isDynamic ? resource.GetAtlRunCosts(batchSize, resource.RunRate, operation, yield, parentQty, isDynamic) * parentQty : resource.GetStaticAtlRunCosts();
            row.Add("Quantity", ConvertTimeToHourFormat(resource.RunTimeInSeconds, cost, resource.Costing.RunHourlyRate, isDynamic));
            if (isDynamic)
            {
                row.Add("AtlRes", ConvertToDataTablePriceString(cost, true));
                row.Add("AtlFix", ConvertToDataTablePriceString(resource.GetFixedRunCosts(batchSize, resource.RunRate, operation, yield, parentQty, isDynamic) * parentQty, true));
                row.Add("AtlVar", ConvertToDataTablePriceString(resource.GetVariableRunCosts(batchSize, resource.RunRate, operation, yield, parentQty, isDynamic) * parentQty, true));
            }
            else
            {
                row.Add("AtlRes", ConvertToDataTablePriceString(cost, true));
                row.Add("AtlFix", ConvertToDataTablePriceString(resource.GetStaticFixedRunCosts(), true));
                row.Add("AtlVar", ConvertToDataTablePriceString(resource.GetStaticVariableRunCosts(), true));
            }
            return row;
        }
        /// <summary>
        /// Builds the setup-time row. It follows the queue row, swapping in the setup cost methods,
        /// SetupTimeInSeconds and the setup hourly rate.
        /// </summary>
        Dictionary<string, string> GetRowSetupData(Resource resource, Operation operation, int rowNo, double batchSize, double parentQty, double yield, bool isDynamic)
        {
            var row = new Dictionary<string, string>();
            row.Add("RowNo", (rowNo + 1).ToString());
            row.Add("Hidden", resource.IsHidden ? "Y" : "N");
            row.Add("Guid", resource.Guid);
            row.Add("ParGuid", resource.ParentGuid);
            row.Add("Type", ItemType.ResourceDetails.ToString());
            row.Add("RevCode", SetupTimeName);
            var cost = isDynamic ? resource.GetAtlSetupCosts(batchSize, operation, yield, isDynamic) * parentQty : resource.GetStaticAtlSetupCosts();
            row.Add("Quantity", ConvertTimeToHourFormat(resource.SetupTimeInSeconds, cost, resource.Costing.SetupHourlyRate, isDynamic));
            if (isDynamic)
            {
                row.Add("AtlRes", ConvertToDataTablePriceString(cost, true));
                row.Add("AtlFix", ConvertToDataTablePriceString(resource.GetFixedSetupCosts(batchSize, operation, yield, isDynamic) * parentQty, true));
                row.Add("AtlVar", ConvertToDataTablePriceString(resource.GetVariableSetupCosts(batchSize, operation, yield, isDynamic) * parentQty, true));
            }
            else
            {
                row.Add("AtlRes", ConvertToDataTablePriceString(cost, true));
                row.Add("AtlFix", ConvertToDataTablePriceString(resource.GetStaticFixedSetupCosts(), true));
                row.Add("AtlVar", ConvertToDataTablePriceString(resource.GetStaticVariableSetupCosts(), true));
            }
            return row;
        }
        /// <summary>
        /// Builds the stock-time row. It follows the queue row, swapping in the stock cost methods,
        /// StockTimeInSeconds and the stock hourly rate.
        /// </summary>
        Dictionary<string, string> GetRowStockData(Resource resource, Operation operation,int rowNo, double batchSize, double parentQty, double yield, bool isDynamic)
        {
            var row = new Dictionary<string, string>();
            row.Add("RowNo", (rowNo + 1).ToString());
            row.Add("Hidden", resource.IsHidden ? "Y" : "N");
            row.Add("Guid", resource.Guid);
            row.Add("ParGuid", resource.ParentGuid);
            row.Add("Type", ItemType.ResourceDetails.ToString());
            row.Add("RevCode", StockTimeName);
            var cost = isDynamic ? resource.GetAtlStockCosts(batchSize, operation, yield, isDynamic) * parentQty : resource.GetStaticAtlStockCosts();
            row.Add("Quantity", ConvertTimeToHourFormat(resource.StockTimeInSeconds, cost, resource.Costing.StockHourlyRate, isDynamic));
            if (isDynamic)
            {
                row.Add("AtlRes", ConvertToDataTablePriceString(cost, true));
                row.Add("AtlFix", ConvertToDataTablePriceString(resource.GetFixedStockCosts(batchSize, operation, yield, isDynamic) * parentQty, true));
                row.Add("AtlVar", ConvertToDataTablePriceString(resource.GetVariableStockCosts(batchSize, operation, yield, isDynamic) * parentQty, true));
            }
            else
            {
                row.Add("AtlRes", ConvertToDataTablePriceString(cost, true));
                row.Add("AtlFix", ConvertToDataTablePriceString(resource.GetStaticFixedStockCosts(), true));
                row.Add("AtlVar", ConvertToDataTablePriceString(resource.GetStaticVariableStockCosts(), true));
            }
            return row;
        }

        /// <summary>
        /// Treats time as hours. It multiplies by 3600 and splits the result into whole hours,
        /// minutes, seconds and rounded milliseconds. NaN or infinity shows as zero. For example,
        /// 1.5 becomes 5400 seconds and "1:30:00.000". Hours are neither padded nor capped at 24.
        /// </summary>
        string ConvertTimeToHourFormat(double time)
        {
            if (Double.IsNaN(time) || Double.IsInfinity(time))
            {
                time = 0;
            }
            double timeInSeconds = time * 3600;
            double h = Math.Truncate(timeInSeconds / 3600);
            double m = Math.Truncate((timeInSeconds - h * 3600) / 60);
            double s = Math.Truncate(timeInSeconds - h * 3600 - m * 60);
            double f = Math.Round((timeInSeconds - h * 3600 - m * 60 - s) * 1000);

            // m and s are whole numbers, so "00.##" only pads them to two digits and never prints
            // decimals. The millisecond part is floored at 0 before formatting.
            return string.Format("{0}:{1:00.##}:{2:00.##}.{3:000.##}", h, m, s, f < 0 ? 0 : f);
        }
        /// <summary>
        /// Judging by the GetRow*Data calls, time is a value in seconds, rowValue is the row's cost
        /// and cost is the hourly rate. In static mode, or when both the cost and the rate are
        /// zero, time is used directly as seconds. This differs from the first overload, which
        /// treats its input as hours.
        /// </summary>
        string ConvertTimeToHourFormat(double time, double rowValue, double cost, bool isDynamicCosting)
        {
            if (Double.IsNaN(time) || Double.IsInfinity(time))
            {
                time = 0;
            }
            double timeInSeconds;

            // When only the hourly rate is zero, the divisor becomes 1, so the cost itself is read
            // as hours. For example, a cost of 3 at rate 0 shows "3:00:00.000", and a cost of 10
            // at rate 4 gives 2.5 hours, shown as "2:30:00.000".
            if ((rowValue == 0 && cost == 0) || !isDynamicCosting)
            {
                timeInSeconds = time;
            }
            else
            {
                timeInSeconds = (((rowValue / (cost == 0 ? 1 : cost ) )* 3600));
            }

            double h = Math.Truncate(timeInSeconds / 3600);
            double m = Math.Truncate((timeInSeconds - h * 3600) / 60);
            double s = Math.Truncate(timeInSeconds - h * 3600 - m * 60);
            double f = Math.Round((timeInSeconds - h * 3600 - m * 60 - s) * 1000);

            return string.Format("{0}:{1:00.##}:{2:00.##}.{3:000.##}", h, m, s, f < 0 ? 0 : f);
        }
        /// <summary>
        /// Shows a resource's total time as the sum of its queue, run, setup and stock hours. Only
        /// the run time is checked on its own for NaN or infinity; the other parts are caught only
        /// because the whole sum is zeroed. Despite its name, sumTimeInSeconds holds hours until it
        /// is multiplied by 3600.
        /// </summary>
        string ConvertTimeToHourFormat(Resource resource)
        {
            double run = 0;

            if (!Double.IsNaN(resource.RunTimeInHours) && !Double.IsInfinity(resource.RunTimeInHours))
            {
                run = resource.RunTimeInHours;
            }
            double sumTimeInSeconds = resource.QueueTimeInHours + run + resource.SetupTimeInHours + resource.StockTimeInHours;

            if (Double.IsNaN(sumTimeInSeconds) || Double.IsInfinity(sumTimeInSeconds))
            {
                sumTimeInSeconds = 0;
            }
            double timeInSeconds = 0;
            // Here m is the fractional part of the total seconds, not minutes; minutes are in m2.
            // If that fraction is within 0.005 of a whole second, the total is rounded to it. For
            // example, 3599.998 seconds snaps to 3600 and shows "1:00:00.000" rather than
            // "0:59:59.998".
            double m = (sumTimeInSeconds * 3600) % 1;
            if (1 - m <= 0.005 || m <= 0.005)
            {
                timeInSeconds = Math.Round((sumTimeInSeconds * 3600));
            }
            else
            {
                timeInSeconds = (sumTimeInSeconds * 3600);
            }
            double h = Math.Truncate(timeInSeconds / 3600);
            double m2 = Math.Truncate((timeInSeconds - h * 3600) / 60);
            double s = Math.Truncate(timeInSeconds - h * 3600 - m2 * 60);
            double f = Math.Round((timeInSeconds - h * 3600 - m2 * 60 - s) * 1000);

            return string.Format("{0}:{1:00.##}:{2:00.##}.{3:000.##}", h, m2, s, f < 0 ? 0 : f);
        }

        /// <summary>
        /// Derives the time from rowValue divided by the resource's run hourly rate, using 1 when
        /// the rate is zero. For example, 30 at a rate of 20 is 1.5 hours, shown as "1:30:00.000".
        /// Unlike the other overloads, it has no NaN or infinity guard.
        /// </summary>
        string ConvertTimeToHourFormat(Resource resource, double rowValue)
        {
            double runHourlyRate = resource.Costing.RunHourlyRate;

            var rowTimeInSeconds = (((rowValue / (runHourlyRate == 0 ? 1 : runHourlyRate)) * 3600));

            double h = Math.Truncate(rowTimeInSeconds / 3600);
            double m2 = Math.Truncate((rowTimeInSeconds - h * 3600) / 60);
            double s = Math.Truncate(rowTimeInSeconds - h * 3600 - m2 * 60);
            double f = Math.Round((rowTimeInSeconds - h * 3600 - m2 * 60 - s) * 1000);

            return string.Format("{0}:{1:00.##}:{2:00.##}.{3:000.##}", h, m2, s, f < 0 ? 0 : f);
        }
        /// <summary>
        /// Builds a grid row for a bill of materials element. The Type cell and the level-specific
        /// code cell are set only for exact runtime types BillOfMaterials, RawMaterial, Coproduct
        /// and Scrap. An instance of any other class, including a subclass, gets neither cell.
        /// </summary>
        Dictionary<string, string> GetRowData(BaseData element, int rowNo, int level, double parentQty = 1)
        {
            var row = new Dictionary<string, string>();
            row.Add("RowNo", (rowNo + 1).ToString());
            row.Add("Collapsed", element.IsCollapsed ? "Y" : "N");
            row.Add("Hidden", element.IsHidden ? "Y" : "N");
            row.Add("Guid", element.Guid);
            row.Add("ParGuid", element.ParentGuid);

            if (element.GetType() == typeof(BillOfMaterials))
            {
                row.Add("Type", ItemType.SemiGood.ToString());
                // The item code goes into the column chosen by GetLevelRelatedColumnId, so each
                // nesting level fills a different column. Dictionary.Add throws on a duplicate
                // key, so that column id must differ from every fixed key in the row.
                row.Add(GetLevelRelatedColumnId(level), GetFormattedBillOfMaterialsCode(element.ItemCode, element.IsCollapsed));
            }
            else if (element.GetType() == typeof(RawMaterial))
            {
                row.Add("Type", ItemType.RawMaterial.ToString());
                row.Add(GetLevelRelatedColumnId(level), GetFormattedItemCode(element.ItemCode));
            }
            else if (element.GetType() == typeof(Coproduct))
            {
                row.Add("Type", ItemType.Coproduct.ToString());
                row.Add(GetLevelRelatedColumnId(level), GetFormattedItemCode(element.ItemCode));
            }
            else if (element.GetType() == typeof(Scrap))
            {
                row.Add("Type", ItemType.Scrap.ToString());
                row.Add(GetLevelRelatedColumnId(level), GetFormattedItemCode(element.ItemCode));
            }

            row.Add("ItemCode", element.ItemCode);
            row.Add("ItemName", element.ItemName);
            row.Add("RevCode", element.RevisionCode);
            row.Add("WhsCode", element.WarehouseCode);
            // Quantity goes through the display formatter with its flag false, while InvQty keeps
            // the raw value in invariant culture. GetDataTableRowCellsXml never writes InvQty, so
            // only code reading the dictionary itself can see it.
            row.Add("Quantity", ConvertToDataTablePriceString(element.Quantity, false));
            row.Add("InvQty", element.Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Type _t = element.GetType();

            // Coproduct and scrap rows get no ATL, lower-level, total cost or TotalValue cells,
            // only the Ca columns that follow.
            if (_t != typeof(Coproduct) && _t != typeof(Scrap))
            {
                row.Add("AtlMat", ConvertToDataTablePriceString(element.Costing.AtlMaterial, true));
                row.Add("AtlRes", ConvertToDataTablePriceString(element.Costing.AtlResources, true));
                row.Add("AtlFix", ConvertToDataTablePriceString(element.Costing.AtlFixedOverHead, true));
                row.Add("AtlVar", ConvertToDataTablePriceString(element.Costing.AtlVariableOverHead, true));
                row.Add("AtlTotal", ConvertToDataTablePriceString(element.Costing.AtlTotal, true));
                row.Add("LlMat", ConvertToDataTablePriceString(element.Costing.LlMaterial, true));
                row.Add("LlRes", ConvertToDataTablePriceString(element.Costing.LlResources, true));
                row.Add("LlFix", ConvertToDataTablePriceString(element.Costing.LlFixedOverHead, true));
                row.Add("LlVar", ConvertToDataTablePriceString(element.Costing.LlVariableOverHead, true));
                row.Add("LlTotal", ConvertToDataTablePriceString(element.Costing.LlTotal, true));
                row.Add("TcMat", ConvertToDataTablePriceString(element.Costing.TcMaterial, true));
                row.Add("TcRes", ConvertToDataTablePriceString(element.Costing.TcResources, true));
                row.Add("TcFix", ConvertToDataTablePriceString(element.Costing.TcFixedOverHead, true));
                row.Add("TcVar", ConvertToDataTablePriceString(element.Costing.TcVariableOverHead, true));
                row.Add("TcTotal", ConvertToDataTablePriceString(element.Costing.TcTotal, true));
                row.Add("TotalValue", ConvertToDataTablePriceString(element.TotalValue, true));
            }

            // Every Ca value is shown as zero or negative: positive amounts are negated and the
            // rest pass through. For example, 12.5 shows as -12.5, and -3 stays -3.
            row.Add("CaMat", ConvertToDataTablePriceString(element.Costing.CaMaterial > 0 ? element.Costing.CaMaterial * (-1) : element.Costing.CaMaterial, true));
            row.Add("CaRes", ConvertToDataTablePriceString(element.Costing.CaResources > 0 ? element.Costing.CaResources * (-1) : element.Costing.CaResources, true));
            row.Add("CaFix", ConvertToDataTablePriceString(element.Costing.CaFixedOverHead > 0 ? element.Costing.CaFixedOverHead * (-1) : element.Costing.CaFixedOverHead, true));
            row.Add("CaVar", ConvertToDataTablePriceString(element.Costing.CaVariableOverHead > 0 ? element.Costing.CaVariableOverHead * (-1) : element.Costing.CaVariableOverHead, true));
            row.Add("CaTotal", ConvertToDataTablePriceString(element.Costing.CaTotal > 0 ? element.Costing.CaTotal * (-1) : element.Costing.CaTotal, true));

            return row;
        }
        
        /// <summary>
        /// Builds a coproduct row with the same cells GetRowData gives a Coproduct. Here Type is
        /// fixed to Coproduct whatever the element's runtime type, so the level column is always
        /// filled. The collection initializer calls Add, so a duplicate key throws just as in
        /// GetRowData.
        /// </summary>
        Dictionary<string, string> GetCoproductBoMRowData(BaseData element, int rowNo, int level, double parentQty = 1)
        {
            var row = new Dictionary<string, string>
            {
                { "RowNo", (rowNo + 1).ToString() },
                { "Collapsed", element.IsCollapsed ? "Y" : "N" },
                { "Hidden", element.IsHidden ? "Y" : "N" },
                { "Guid", element.Guid },
                { "ParGuid", element.ParentGuid },
                { "Type", ItemType.Coproduct.ToString() },
                { GetLevelRelatedColumnId(level), GetFormattedItemCode(element.ItemCode) },
                { "ItemCode", element.ItemCode },
                { "ItemName", element.ItemName },
                { "RevCode", element.RevisionCode },
                { "WhsCode", element.WarehouseCode },
                { "Quantity", ConvertToDataTablePriceString(element.Quantity, false) },
                { "InvQty", element.Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                {
                    "CaMat",
                    ConvertToDataTablePriceString(element.Costing.CaMaterial > 0
                        ? element.Costing.CaMaterial * (-1)
                        : element.Costing.CaMaterial, true)
                },
                {
                    "CaRes",
                    ConvertToDataTablePriceString(element.Costing.CaResources > 0
                        ? element.Costing.CaResources * (-1)
                        : element.Costing.CaResources, true)
                },
                {
                    "CaFix",
                    ConvertToDataTablePriceString(element.Costing.CaFixedOverHead > 0
                        ? element.Costing.CaFixedOverHead * (-1)
                        : element.Costing.CaFixedOverHead, true)
                },
                {
                    "CaVar",
                    ConvertToDataTablePriceString(element.Costing.CaVariableOverHead > 0
                        ? element.Costing.CaVariableOverHead * (-1)
                        : element.Costing.CaVariableOverHead, true)
                },
                {
                    "CaTotal",
                    ConvertToDataTablePriceString(element.Costing.CaTotal > 0
                        ? element.Costing.CaTotal * (-1)
                        : element.Costing.CaTotal, true)
                }
            };

            return row;
        }

        /// <summary>
        /// Builds a scrap row in the same way as GetCoproductBoMRowData, with Type fixed to Scrap.
        /// The Ca amounts are forced to zero or below by the same negation rule.
        /// </summary>
        Dictionary<string, string> GetScrapBoMRowData(BaseData element, int rowNo, int level, double parentQty = 1)
        {
            var row = new Dictionary<string, string>
            {
                { "RowNo", (rowNo + 1).ToString() },
                { "Collapsed", element.IsCollapsed ? "Y" : "N" },
                { "Hidden", element.IsHidden ? "Y" : "N" },
                { "Guid", element.Guid },
                { "ParGuid", element.ParentGuid },
                { "Type", ItemType.Scrap.ToString() },
                { GetLevelRelatedColumnId(level), GetFormattedItemCode(element.ItemCode) },
                { "ItemCode", element.ItemCode },
                { "ItemName", element.ItemName },
                { "RevCode", element.RevisionCode },
                { "WhsCode", element.WarehouseCode },
                { "Quantity", ConvertToDataTablePriceString(element.Quantity, false) },
                { "InvQty", element.Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                {
                    "CaMat",
                    ConvertToDataTablePriceString(element.Costing.CaMaterial > 0
                        ? element.Costing.CaMaterial * (-1)
                        : element.Costing.CaMaterial, true)
                },
                {
                    "CaRes",
                    ConvertToDataTablePriceString(element.Costing.CaResources > 0
                        ? element.Costing.CaResources * (-1)
                        : element.Costing.CaResources, true)
                },
                {
                    "CaFix",
                    ConvertToDataTablePriceString(element.Costing.CaFixedOverHead > 0
                        ? element.Costing.CaFixedOverHead * (-1)
                        : element.Costing.CaFixedOverHead, true)
                },
                {
                    "CaVar",
                    ConvertToDataTablePriceString(element.Costing.CaVariableOverHead > 0
                        ? element.Costing.CaVariableOverHead * (-1)
                        : element.Costing.CaVariableOverHead, true)
                },
                {
                    "CaTotal",
                    ConvertToDataTablePriceString(element.Costing.CaTotal > 0
                        ? element.Costing.CaTotal * (-1)
                        : element.Costing.CaTotal, true)
                }
            };

            return row;
        }
        
        /// <summary>
        /// Wraps one row's cells in the Row and Cells elements that LoadData appends inside the
        /// Rows element of the DataTable XML.
        /// </summary>
        string GetDataTableRowXml(Dictionary<string, string> data)
        {
            return string.Format("<Row><Cells>{0}</Cells></Row>", GetDataTableRowCellsXml(data));
        }

        /// <summary>
        /// Writes one Cell per dictionary entry except InvQty, in the dictionary's enumeration
        /// order. The key goes in as the ColumnUid without escaping. Each value is trimmed and then
        /// HTML-encoded, so a value such as "A&amp;B" is written as "A&amp;amp;B". Every value must
        /// be non-null because Trim is called on it.
        /// </summary>
        string GetDataTableRowCellsXml(Dictionary<string, string> data)
        {
            string result = "";

            foreach (string key in data.Keys)
                if(key != "InvQty")
                    result += string.Format("<Cell><ColumnUid>{0}</ColumnUid><Value>{1}</Value></Cell>", key, System.Net.WebUtility.HtmlEncode(data[key].Trim()));

            return result;
        }

        /// <summary>
        /// Rebuilds the grid's whole content in one pass and loads it with dxs_DataOnly, so DataDt
        /// must already define every column the rows use. The COM wrappers for the data sources and
        /// the table are released in the finally block, in reverse order of acquisition, whether or
        /// not loading succeeds.
        /// </summary>
        void LoadData(bool switchRouting, string routingCode)
        {
            SAPbouiCOM.DataSource _ds = Form.DataSources;
            DataTables _dts = _ds.DataTables;
            DataTable _dt = _dts.Item("DataDt");
            UserDataSources _udss = _ds.UserDataSources;
            UserDataSource _udsUseFGBS = _udss.Item("UseFGBS");
            UserDataSource _udsBatchSize = _udss.Item("BatchSize");
            UserDataSource _udsCalcType = _udss.Item("CalcType");
        try
        {
        
            // The Uid in this root element matches the "DataDt" table that the XML is loaded into.
            string xml = "<DataTable Uid=\"DataDt\"><Rows>";
            // rowCounter is the zero-based index turned into RowNo. It is 0 for the root row,
            // which shows as RowNo 1, and is incremented right after that row so the next row gets
            // 2. rowNum starts at 1 and is advanced only when children are added.
            int rowNum = 1;
            int rowCounter = 0;
            var finalgood = GetRowData(DataManager.Data, rowCounter, 1, 1);
            // Whatever Type GetRowData gave the root element, the root row is retagged FinalGood.
            // The indexer replaces the key, or adds it if no branch set one.
            finalgood["Type"] = ItemType.FinalGood.ToString();
            xml += GetDataTableRowXml(finalgood);
            rowCounter++;
            // The finished-good batch size flag is on only for exactly "Y", and dynamic costing
            // only for exactly "D". Any other value selects the alternative.
            var useFGBS = _udsUseFGBS.ValueEx == "Y";
            var dynamicCalculations = _udsCalcType.ValueEx == "D";
            var batchSize = 0.0;

            // The batch size is parsed in invariant culture, so "2.5" is read as 2.5 whatever the
            // user's locale. Any exception falls back to 1, while a successful parse keeps even 0
            // or a negative value.
            try
            {
                batchSize = Convert.ToDouble(_udsBatchSize.ValueEx, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                batchSize = 1;
            }

            // A collapsed root contributes only its own row and none of the rows beneath it.
            if (finalgood["Collapsed"] != "Y")
            {
                rowNum++;
                LoadData(ref rowNum, DataManager.Data, useFGBS, batchSize, ref xml, ref rowCounter, switchRouting, routingCode, dynamicCalculations, 1);
            }

            // Loading replaces the table's rows with exactly the rows written to this XML string.
            xml += "</Rows></DataTable>";
            _dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
        }
        finally{
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsCalcType);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsBatchSize);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udsUseFGBS);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_udss);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dt);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_dts);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_ds);
        }
        }
    }
}
