/*
 * Turns the MRP wizard's order recommendation rows into an XML data table and loads it into the
 * destination object. TransferData drives the whole path: it refreshes cached settings, reads the
 * source rows, drops phantom-revision items, moves each due date earlier by the internal lead
 * time, splits quantities per vendor and per quantity interval, then builds and loads the XML. The
 * helpers below read the lead-time flag and the default due time from the configuration table and
 * normalize the time string. A progress bar exists only under the BusinessObjectModel connection
 * and is stopped and released in the finally block on every exit from the try.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.Core.Translations;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Tools.Converters;
using CylaLia.ProcessForce.Tools.MRP;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    partial class OrderRecommendationDataTransferer
    {
        /// <summary>
        /// Returns true only when the XML was built and loaded. Returns false after a status bar
        /// message when one item yields over 1000 quantity intervals, when LoadFromXML fails, or on
        /// OutOfMemoryException. Any other exception is rethrown wrapped, with its message
        /// prefixed.
        /// </summary>
        public bool TransferData()
        {
            LocalCurrency = GetLocalCurrency();
            InternalDoubleConverter.RefreshSeparators();

            // These caches are filled only while empty, so a later call on the same instance
            // reuses what the first one loaded.
            if (VendorsNames.Count == 0) InitializeVendorsNames();
            if (ItemsUnitsOfMeasure.Count == 0) InitializeItemsUnitsOfMeasure();

            UseSapDeterminedPriceForPurchase = UseSapDeterminedPrice();

            ProgressBar progressBar = null;
            // The progress loops below wrap the value back before it reaches this maximum, so the
            // bar cycles instead of overflowing.
            var maximum = 128;
            // isBD decides whether the bar is created here, updated in both loops and released in
            // finally; all of these uses depend on the same flag.
            var isBD = ConnectionHolder.ConType == ConnectionType.BusinessObjectModel;
            var translatedOperation = Translation.GetTranslatedMessage("DORBEFEN_MrpWizard_DataTransferIsWorkingPleaseWaitMessage");
            try
            {
                if (isBD)
                {
                    progressBar = ConnectionHolder.Application.StatusBar.CreateProgressBar("", maximum, false);
                    progressBar.Value = 0;
                }
                StaticPriceCurrencyConverter.RefreshConfiguration("");
                var sourceRows = ExtractMatrixRows();
                var docXml = new StringBuilder();
                var lp = 1;
                // i enables lead times for purchase orders, quotations and requests, and j does
                // the same for inventory transfer requests. Manufacturing orders get a lead time
                // regardless of either flag.
                var i = GetPurchaseDocumentSettings();
                var j = GetInventoryTransferSettings();
                var dTformattingInfo = DateTimeFormattingSapSettings.InitializeFromUIConnection();

                ItemsRevisions = GetItemsRevisions(sourceRows);

                // MP item addition is improper
                for (int k = sourceRows.Count - 1; k >= 0; k--)
                    if (ItemsRevisions.ContainsKey(sourceRows[k].ItemCode))
                    {
                        // The loop walks backwards so that RemoveAt never shifts a row that is
                        // still to be visited. A row is dropped only when its item has a revision
                        // and the @DORBEFEN_IDT1 line for that item and revision code has
                        // U_MatPhantom set to "Y".
                        if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_IDT1", "U_MatPhantom", new[] { "U_ParentItemCode", "U_Code" }, new[] { sourceRows[k].ItemCode, ItemsRevisions[sourceRows[k].ItemCode].Code }) == "Y")
                            sourceRows.RemoveAt(k);
                    }
                var mrpDefaultDueTime = GetMRPDefaultDueTime();
                // The due time is read and rewritten to the SAP clock format once, then copied to
                // every row in the loop below.
                mrpDefaultDueTime = ConvertToTimeFormat(mrpDefaultDueTime, dTformattingInfo);

                // adjusting duedates using internal lead times
                for (int r = 0; r < sourceRows.Count; r++)
                {
                    TimeSpan lt;
                    // Every other order type, or a purchase or transfer type whose flag is off,
                    // gets a zero lead time and keeps its due date.
                    if (sourceRows[r].OrderType == OrderType.PurchaseOrder && i ||
                        sourceRows[r].OrderType == OrderType.PurchaseQuotation && i || sourceRows[r].OrderType == OrderType.PurchaseRequest && i ||
                        sourceRows[r].OrderType == OrderType.InventoryTransferRequest && j ||
                        sourceRows[r].OrderType == OrderType.ManufacturingOrder)
                        lt = SchedulingQueries.GetValueOfInternalLeadTime(
                            "",
                            "",
                            sourceRows[r].BusinessPartnerCode == null ? "" : sourceRows[r].BusinessPartnerCode,
                            sourceRows[r].ItemCode == null ? "" : sourceRows[r].ItemCode,
                            (!ItemsRevisions.ContainsKey(sourceRows[r].ItemCode) || ItemsRevisions[sourceRows[r].ItemCode].Code == null) ? "" : ItemsRevisions[sourceRows[r].ItemCode].Code,
                            sourceRows[r].TargetWarehouseCode == null ? "" : sourceRows[r].TargetWarehouseCode,
                            sourceRows[r].DueDate,
                            false, true);
                    else
                        lt = new TimeSpan(0, 0, 0);

                    // Example: due on day 10 with a 2-day lead time gives DueDate day 8 and
                    // OriginalDueDate day 10. InternalLeadTime keeps the same span in lead-time
                    // form.
                    var orDate = sourceRows[r].DueDate;
                    var date = orDate - lt;

                    sourceRows[r].InternalLeadTime = DateAndTimeConversionsToolClass.ConvertTimeSpanToLeadTime(lt);
                    sourceRows[r].OriginalDueDate = orDate;
                    sourceRows[r].DueDate = date;
                    sourceRows[r].DueTime = mrpDefaultDueTime;
                } // for

                foreach (var sourceRow in sourceRows)
                {
                    var vendors = GetItemVendors("", sourceRow.ItemCode);

                    var hasVendorAssigned = vendors.Count > 0;
                    // When every vendor share is zero, the whole quantity goes to the default
                    // vendor and other vendors get no row.
                    var itemHas0pc = vendors.Sum(x => x.Percentage) == 0;

                    // Only these three purchase types are split across vendors. Every other type
                    // takes the single-row branch below.
                    var isVendorRelatedDocument = sourceRow.OrderType == OrderType.PurchaseOrder ||
                                                  sourceRow.OrderType == OrderType.PurchaseQuotation ||
                                                  sourceRow.OrderType == OrderType.PurchaseRequest;

                    // Each vendor gets its share of the inventory quantity. For example, 200 units
                    // at 30 percent gives 200 / 100 * 30 = 60 units for that vendor's rows.
                    if (isDuplicatingEnabled && isVendorRelatedDocument && hasVendorAssigned)
                    {
                        foreach (var vendor in vendors)
                        {
                            // A vendor with a zero share adds no row and only shows a message,
                            // unless all shares are zero and it is the default vendor, which then
                            // takes the whole quantity.
                            if (vendor.Percentage == 0 && !(itemHas0pc && vendor.IsDefault))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_ItemHas0PercentVendorAssignedMessage", new[] { sourceRow.ItemCode });
                            }
                            else
                            {
                                double invUoMQty;
                                if (itemHas0pc)
                                {
                                    if (vendor.IsDefault)
                                        invUoMQty = sourceRow.InventoryUnitOfMeasureQuantity;
                                    else
                                        invUoMQty = 0;
                                }
                                else
                                    invUoMQty = sourceRow.InventoryUnitOfMeasureQuantity / 100 * vendor.Percentage;

                                // This branch passes UnitOfMeasureCode and false. The single-row
                                // branch passes UnitOfMeasure, with true only for inventory
                                // transfer requests.
                                var quantitySplitter = new QuantitySplitter(sourceRow.ItemCode, invUoMQty, sourceRow.DefaultUnitOfMeasureCode, sourceRow.UnitOfMeasureCode, false);
                                var quantityIntervals = quantitySplitter.GetQuantityIntervals();
                                // The limit applies to each source row and vendor separately.
                                // Returning here still runs finally, and nothing is loaded into
                                // the destination.
                                if (quantityIntervals.Count > 1000)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MrpOrderRecommendation_ThereIsTooManyDataToProcess");
                                    StatusBarTools.DisplayMessage("DORBEFEN_MrpOrderRecommendation_ThereIsTooManyDataToProcessForItemInfo", new[] { sourceRow.ItemCode });
                                    return false;
                                }
                                foreach (var quantityInterval in quantityIntervals)
                                {
                                    // lp numbers the XML rows from 1, consecutively across all
                                    // source rows, vendors and intervals.
                                    docXml.Append(GetDataTableRowXml(lp, sourceRow, quantityInterval.InventoryUoMQuantity, quantityInterval.PurchasingUoMQuantity, vendor.Code));
                                    lp++;

                                    if (isBD)
                                    {
                                        progressBar.Text = string.Format(translatedOperation, sourceRow.ItemCode);
                                        // Trace: the value climbs from 0; when it reaches 127 it
                                        // is reset to 1 and then incremented to 2. It therefore
                                        // cycles between 2 and 127 and never hits the maximum of
                                        // 128.
                                        if (progressBar.Value == progressBar.Maximum - 1)
                                            progressBar.Value = 1;
                                        progressBar.Value++;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {

                        var quantitySplitter = new QuantitySplitter(sourceRow.ItemCode, sourceRow.InventoryUnitOfMeasureQuantity, sourceRow.DefaultUnitOfMeasureCode, sourceRow.UnitOfMeasure, sourceRow.OrderType == OrderType.InventoryTransferRequest);
                        var quantityIntervals = quantitySplitter.GetQuantityIntervals();
                        if (quantityIntervals.Count > 1000)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_MrpOrderRecommendation_ThereIsTooManyDataToProcess");
                            StatusBarTools.DisplayMessage("DORBEFEN_MrpOrderRecommendation_ThereIsTooManyDataToProcessForItemInfo", new[] { sourceRow.ItemCode });
                            return false;
                        }
                        foreach (var quantityInterval in quantityIntervals)
                        {
                            // Rows built here carry no vendor code, unlike the per-vendor rows
                            // above.
                            docXml.Append(GetDataTableRowXml(lp, sourceRow, quantityInterval.InventoryUoMQuantity, quantityInterval.PurchasingUoMQuantity, null));
                            lp++;

                            if (isBD)
                            {
                                progressBar.Text = string.Format(translatedOperation, sourceRow.ItemCode);
                                if (progressBar.Value == progressBar.Maximum - 1)
                                    progressBar.Value = 1;
                                progressBar.Value++;
                            }
                        }
                    } // else docuplicate enbaled, isvendorrelateddocument
                } // for source rows

                // The header template is filled with the user data fields XML and the accumulated
                // row XML. Every ampersand in the result is then turned into a space before
                // loading.
                var dataXml = string.Format(MrpDataTableStructure.Header, GetUserDataFieldsXml(), docXml.ToString());

                // ^^^Fixes problem with names of Templates or other OITM fields with & instead of & amp;

                dataXml = dataXml.Replace("&", " ");    
                // The filtered, date-adjusted rows are stored on the instance before loading. They
                // stay stored even if LoadFromXML fails.
                this.sourceRows = sourceRows;

                try
                {
                    // A loading failure is handled here, so it returns false with a message and
                    // never reaches the outer wrapping catch.
                    this.destination.LoadFromXML(dataXml);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_MrpOrderRecommendation_DataCouldNotBeLoadedError");
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    return false;
                }
                return true;
            }
            catch (OutOfMemoryException)
            {
                // Running out of memory while building the XML is reported to the user as too much
                // data, not rethrown.
                StatusBarTools.DisplayMessage("DORBEFEN_MrpOrderRecommendation_ThereIsTooManyDataToProcess");
                StatusBarTools.DisplayMessage("DORBEFEN_MrpOrderRecommendation_ThereIsTooManyDataToProcessInfo");
                return false;
            }
            catch (Exception exc)
            {
                // The original exception is kept as the inner exception of the new one.
                throw new Exception(String.Format("Data transferring failure: {0}", exc.Message), exc);
            }
            finally
            {
                // Because finally runs on every return inside the try, the bar is stopped and
                // released after false returns as well.
                if (isBD)
                {
                    progressBar.Stop();
                    Memory.ReleaseComObject(progressBar);
                }
            }
        }

        /// <summary>
        /// Accepts "HH:mm" first, then any form the invariant culture can parse. If both fail it
        /// returns "00:00" unchanged, whatever the clock setting. Example: "14:30" becomes
        /// "02:30PM" when h24 is false and stays "14:30" when it is true.
        /// </summary>
        private string ConvertToTimeFormat(string defaultDueTime, DateTimeFormattingSapSettings dateTimeFormattingInfo)
        {
            DateTime tmpTime;
            if (!DateTime.TryParseExact(defaultDueTime, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out tmpTime) && !DateTime.TryParse(defaultDueTime, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out tmpTime))
                return "00:00";
            if (!dateTimeFormattingInfo.h24)
                return tmpTime.ToString("hh:mmtt", CultureInfo.InvariantCulture);
            else
                return tmpTime.ToString("HH:mm", CultureInfo.InvariantCulture);
        }

        private static bool GetInventoryTransferSettings()
        {
            var j = false;
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_CONFIG";
            qm.SetSimpleResultFields("U_MrpLTInTr");
            using (var rs = qm.ExecuteSimpleParameters())
            {
                if (!String.IsNullOrEmpty(rs.Fields.Item(0).Value) && rs.Fields.Item(0).Value == "Y") j = true;
            }
            return j;
        }

        private static string GetMRPDefaultDueTime()
        {
            var defaultDueTime = "00:00";

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_CONFIG";
            qm.SetSimpleResultFields("U_MRPDueTime");
            using (var rs = qm.ExecuteSimpleParameters())
            {
                if (rs.Fields.Item(0).Value != null && !String.IsNullOrEmpty(rs.Fields.Item(0).Value))
                    defaultDueTime = rs.Fields.Item(0).Value;
            }

            return DateAndTimeConversionsToolClass.GetTimeStringFromString(defaultDueTime);
        }
    }
} // namespace
