/*
 * Supplies resource costing for a costed bill of materials. One helper loads the stored costing
 * rows for a single resource in one routing operation, matching six text codes. Another turns the
 * time setting of a queue, setup, run or stock step into a duration and scales its hourly rate and
 * overhead amounts by that duration in hours. A third builds one XML row of column and value
 * cells, holding display strings for a single grid line. The methods share no state, and none
 * relies on another having been called first.
 */
using System;
using System.Runtime.InteropServices;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using System.Xml.Linq;
using CylaLia.Core.UI.PropertyManagerGrid;
using SAPbouiCOM;
using CylaLia.ProcessForce.Database.ProductionOrder;
using CylaLia.ProcessForce.Database.Routing;
using CylaLia.ProcessForce.Database.BOM;
using CylaLia.ProcessForce.Models.CostAccounting;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials;
using CylaLia.ProcessForce.Database.Resource;
using CylaLia.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        /// <summary>
        /// Returns the recordset after the query has run, so the caller must read and dispose it.
        /// On a COMException it disposes the recordset itself and throws a plain Exception with the
        /// same message and the original as the inner exception.
        /// </summary>
        private static CTRecordset GetResourceDataHelper( string bomCode, string revisionCode, string routingCode, string operationCode, string resourceCode, string costCategory)
        {
            CTRecordset recordset = QueryManager.CreateRecordset("");
            try
            {
                // Each value goes through EscapeQueryValue before it is put into the SQL text. The
                // N prefix makes each literal a Unicode string, so non-ASCII codes still compare
                // correctly.
                string query = $"SELECT * FROM \"DORBEFEN_CostedBomResourcesCosting\" WHERE \"U_BomCode\" = N'{EscapeQueryValue(bomCode)}' AND \"U_RevCode\" = N'{EscapeQueryValue(revisionCode)}' AND \"U_RtgCode\" = N'{EscapeQueryValue(routingCode)}' AND \"U_OprCode\" = N'{EscapeQueryValue(operationCode)}' AND \"U_RscCode\" = N'{EscapeQueryValue(resourceCode)}' AND \"U_CostCategoryCode\" = N'{EscapeQueryValue(costCategory)}'";
                recordset.DoQuery(query);
                
                return recordset;
            }
            catch (COMException ex)
            {
                recordset.Dispose();
                throw new Exception(ex.Message, ex);
            }
        }

        private static string EscapeQueryValue(string value)
        {
            // A null value becomes an empty string, so that filter matches only empty stored
            // values. Each single quote is doubled so it stays inside the literal, for example a'b
            // becomes a''b.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// The result holds, in order, the duration, the unscaled hourly rate, the rate cost, the
        /// fixed overhead, the variable overhead and the total. The four amounts are each hourly
        /// figure multiplied by the duration in hours. A time code that no branch recognises leaves
        /// the duration at zero, so every amount comes out zero. bomQuantity defaults to 0, which
        /// gives zero time for any quantity-driven code.
        /// </summary>
        public static Tuple<TimeSpan, double, double, decimal, decimal, decimal> ComputeResourceTimeCosting(TimeType timeType, ResourceDataDto rd, double bomQuantity = 0)
        {
            TimeSpan ts;
            double rate;
            decimal fixedOH, varOH, total;
            try
            {
                ts = new TimeSpan();
                rate = 0;
                fixedOH = 0;
                varOH = 0;
                total = 0;

                if (timeType.Equals(TimeType.RunTime))
                {
                    // Only the exact value "Y" selects the cycle-based calculation; any other
                    // value, null included, uses the plain rate codes.
                    int hasCycleQuantity = rd.HasCycles == "Y" ? 1 : 0;
                    int nrResources = rd.NrResources;
                    double runTime = rd.RunTime;
                    string runRate = rd.RunRate;
                    double runHRate = rd.RunHourRate;
                    decimal runFixOH = rd.RunFixOH;
                    decimal runVarOH = rd.RunVarOH;
                    decimal runTotal = rd.RunCostTotal;

                    if (hasCycleQuantity > 0)
                    {
                        var cycleCap = rd.CycleCap;
                        // A zero cycle capacity returns all zeros before the division below can
                        // use it.
                        if (cycleCap == 0)
                        {
                            return Tuple.Create(new TimeSpan(), (double)0, (double)0, (decimal)0, (decimal)0, (decimal)0);
                        }

                        // The number of cycles is rounded up so that a partly filled cycle counts
                        // in full. For example, 250 units on 2 resources with a capacity of 50
                        // gives 125 / 50 = 2.5, which becomes 3 cycles.
                        double quantityOfCycles = Math.Ceiling(bomQuantity / nrResources / cycleCap);

                        // In cycle mode runTime is the time per cycle, and only the fixed second,
                        // minute and hour codes are handled. Any other code leaves the duration at
                        // zero.
                        if (runRate == "FS")
                        {
                            ts = TimeSpan.FromSeconds(quantityOfCycles * runTime);
                        }
                        else if (runRate == "FM")
                        {
                            ts = TimeSpan.FromSeconds(quantityOfCycles * runTime * 60);
                        }
                        else if (runRate == "FH")
                        {
                            ts = TimeSpan.FromSeconds(quantityOfCycles * runTime * 3600);
                        }
                    }
                    else
                    {
                        // Here FS, FM and FH take runTime as the whole time. SPP, MPP and HPP take
                        // it as time per piece, shared across the resources. PPS, PPM and PPH take
                        // it as pieces per unit of time.
                        if (runRate == "FS")
                        {
                            ts = TimeSpan.FromSeconds(runTime);
                        }
                        else if (runRate == "FM")
                        {
                            ts = TimeSpan.FromSeconds(runTime * 60);
                        }
                        else if (runRate == "FH")
                        {
                            ts = TimeSpan.FromSeconds(runTime * 3600);
                        }
                        else if (runRate == "SPP")
                        {
                            // For example, 30 seconds per piece, a quantity of 100 and 2 resources
                            // gives 30 * 100 / 2 = 1500 seconds, which is 25 minutes.
                            ts = TimeSpan.FromSeconds(runTime * bomQuantity / nrResources);
                        }
                        else if (runRate == "MPP")
                        {
                            ts = TimeSpan.FromSeconds(runTime * bomQuantity * 60 / nrResources);
                        }
                        else if (runRate == "HPP")
                        {
                            ts = TimeSpan.FromSeconds(runTime * bomQuantity * 3600 / nrResources);
                        }
                        else if (runRate == "PPS")
                        {
                            // A throughput of zero would be a divisor, so all zeros are returned
                            // instead.
                            if (runTime == 0)
                            {
                                return Tuple.Create(new TimeSpan(), (double)0, (double)0, (decimal)0, (decimal)0, (decimal)0);
                            }
                            ts = TimeSpan.FromSeconds(bomQuantity / nrResources / runTime);
                        }
                        else if (runRate == "PPM")
                        {
                            if (runTime == 0)
                            {
                                return Tuple.Create(new TimeSpan(), (double)0, (double)0, (decimal)0, (decimal)0, (decimal)0);
                            }
                            // For example, 10 pieces per minute, a quantity of 100 and 1 resource
                            // gives 100 / 1 / 10 = 10 minutes, times 60, which is 600 seconds.
                            ts = TimeSpan.FromSeconds(bomQuantity / nrResources / runTime * 60);
                        }
                        else if (runRate == "PPH")
                        {
                            if (runTime == 0)
                            {
                                return Tuple.Create(new TimeSpan(), (double)0, (double)0, (decimal)0, (decimal)0, (decimal)0);
                            }
                            ts = TimeSpan.FromSeconds(bomQuantity / nrResources / runTime * 3600);
                        }
                    }
                    // The amounts scale by TotalHours, a fractional value. For example, 90 minutes
                    // is 1.5 hours, so an hourly rate of 40 gives a rate cost of 60. The overhead
                    // and total figures are scaled the same way, through a cast to decimal.
                    rate = runHRate * ts.TotalHours;
                    fixedOH = runFixOH * (decimal)ts.TotalHours;
                    varOH = runVarOH * (decimal)ts.TotalHours;
                    total = runTotal * (decimal)ts.TotalHours;

                    // The hourly rate is returned as read, next to the cost computed from it.
                    return Tuple.Create(ts, runHRate, rate, fixedOH, varOH, total);
                }

                // These defaults are kept when timeType is none of the three cases below. The
                // empty rate code then matches no branch, so the duration and all amounts are
                // zero.
                string timeRate = string.Empty;
                double resourceTime = 0;
                double resourceHRate = 0;
                decimal resourceFixOH = 0;
                decimal resourceVarOH = 0;
                decimal resourceCostTotal = 0;

                if (timeType == TimeType.QueueTime)
                {
                    timeRate = rd.QueueRate;
                    resourceTime = rd.QueueTime;
                    resourceHRate = rd.QueueHourRate;
                    resourceFixOH = rd.QueueFixOH;
                    resourceVarOH = rd.QueueVarOH;
                    resourceCostTotal = rd.QueueCostTotal;
                }
                else if (timeType == TimeType.SetupTime)
                {
                    timeRate = rd.SetupRate;
                    resourceTime = rd.SetupTime;
                    resourceHRate = rd.SetupHourRate;
                    resourceFixOH = rd.SetupFixOH;
                    resourceVarOH = rd.SetupVarOH;
                    resourceCostTotal = rd.SetupCostTotal;
                }
                else if (timeType == TimeType.StockTime)
                {
                    timeRate = rd.StockRate;
                    resourceTime = rd.StockTime;
                    resourceHRate = rd.StockHourRate;
                    resourceFixOH = rd.StockFixOH;
                    resourceVarOH = rd.StockVarOH;
                    resourceCostTotal = rd.StockCostTotal;
                }

                // Queue, setup and stock times accept only the fixed second, minute and hour
                // codes. A per-piece or throughput code leaves the duration at zero.
                if (timeRate == "FS")
                {
                    ts = TimeSpan.FromSeconds(resourceTime);
                }
                else if (timeRate == "FM")
                {
                    ts = TimeSpan.FromSeconds(resourceTime * 60);
                }
                else if (timeRate == "FH")
                {
                    ts = TimeSpan.FromSeconds(resourceTime * 3600);
                }

                // This uses the same hour-based scaling as the run time branch, applied to the
                // fields picked above.
                rate = resourceHRate * ts.TotalHours;
                fixedOH = resourceFixOH * (decimal)ts.TotalHours;
                varOH = resourceVarOH * (decimal)ts.TotalHours;
                total = resourceCostTotal * (decimal)ts.TotalHours;

                return Tuple.Create(ts, resourceHRate, rate, fixedOH, varOH, total);
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged with its stack trace; nothing is handled or
                // logged here.
                throw;
            }
        }

        /// <summary>
        /// Builds a Row element with one Cell per column, each pairing a ColumnUid with a Value.
        /// There are fifteen cells in a fixed order, and the first holds a new GUID, so two calls
        /// with the same arguments still give rows with different keys. All values are strings used
        /// as given; whsName is stored under the column id whsCode.
        /// </summary>
        public static XElement CreateRecordElement(string parentCode, string itemCode, string itemDescription, string whsName, string type, string revTime, string qtyTime, string uom, string price, string amount, string fixedOH, string variableOH, string total, string aux)
        {
            try
            {
                return new XElement("Row",
                     new XElement("Cells",
                                new XElement("Cell",
                                    new XElement("ColumnUid", "guid"),
                                    new XElement("Value", Guid.NewGuid().ToString())),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "parentCode"),
                                    new XElement("Value", parentCode)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "itemCode"),
                                    new XElement("Value", itemCode)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "itemDescr"),
                                    new XElement("Value", itemDescription)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "whsCode"),
                                    new XElement("Value", whsName)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "type"),
                                    new XElement("Value", type)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "revTime"),
                                    new XElement("Value", revTime)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "qtyTime"),
                                    new XElement("Value", qtyTime)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "uom"),
                                    new XElement("Value", uom)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "price"),
                                    new XElement("Value", price)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "amount"),
                                    new XElement("Value", amount)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "fixOH"),
                                    new XElement("Value", fixedOH)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "varOH"),
                                    new XElement("Value", variableOH)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "total"),
                                    new XElement("Value", total)),
                                new XElement("Cell",
                                    new XElement("ColumnUid", "aux"),
                                    new XElement("Value", aux))));
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, as in the costing method.
                throw;
            }
        }
    }
}
