/*
 * Writes the results of processed orders back to recommendation records. The two
 * UpdateRecommendationData overloads handle a list or a single order the same way. For create
 * orders they first pass the order's inventory quantity to MRPBaseQueries and mark the status once
 * the stored ORCM quantity is no longer positive. They then add or update an ORCM document for the
 * document number and vendor pair, copying the order's user-defined fields.
 * UpdateNewMrpRecommendationData adds the order quantity to an MRPORCM record's opened quantity
 * and sets that record to done or in process.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.MRPOrderRecomendations;
using CylaLia.ProcessForce.API.Documents.OrderRecommendation;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries.MRP;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.Tools.Validators
{
    internal partial class OrderRecommendationValidator
    {
        /// <summary>
        /// Returns true only when an ORCM row with this DocEntry exists and its Quantity is zero or
        /// negative. A missing row returns false, so callers leave the status alone.
        /// </summary>
        private static bool IsRecommendationQuantityZero(int recommendationId)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "ORCM";
            queryManager.SetSimpleResultFields(new[] { "Quantity" });
            queryManager.SetSimpleWhereFields(new[] { "DocEntry" });

            // The using block disposes the recordset on every path, including both early returns.
            using (var recset = queryManager.ExecuteSimpleParameters("", recommendationId))
            {
                if (recset.RecordCount == 0)
                    return false;

                // A quantity of exactly 0 falls through to true, so a fully consumed
                // recommendation counts as zero.
                double quantity = recset.Fields.Item("Quantity").Value;
                if (quantity > 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Visits orders in list order and only touches those with DocumentNo above zero. An
        /// exception on one order stops the loop, and the orders already handled stay written.
        /// </summary>
        public static void UpdateRecommendationData(List<OrderData> orders)
        {
            try
            {
                foreach (var order in orders)
                {
                    // Create orders get the quantity and status step, then an add-or-update of the
                    // ORCM document. Non-create orders skip to the update-only branch below.
                    if (order.Create && order.DocumentNo > 0)
                    {
                        try
                        {
                            // The quantity sent is in inventory units, for example Quantity 3 with
                            // ItemsPerUnit 12 sends 36.
                            new MRPBaseQueries().UpdateRecommendationQuantity("", order.DocumentNo, order.Quantity * order.ItemsPerUnit);
                            if (IsRecommendationQuantityZero(order.DocumentNo))
                                new MRPBaseQueries().UpdateRecommendationStatus("", order.DocumentNo);
                        }
                        catch { }
                        // This line runs even when the quantity or status step threw, because the
                        // empty catch above discards those exceptions.
                        IOrderRecommendation orderRecommendation = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ORCM) as IOrderRecommendation;
                        // An empty or null code means no ORCM document exists yet for this
                        // document number and vendor, so the else branch adds one.
                        string _code = GetOrderRecommendationCode(order.DocumentNo, order.VendorCode);

                        if (!string.IsNullOrEmpty(_code))
                        {
                            // GetByKey returns 0 when the document loaded. Any other result
                            // throws, because a code was found but its record could not be opened.
                            if (orderRecommendation.GetByKey(_code) == 0)
                            {
                                foreach (var userData in order.UserDataFields)
                                {
                                    // Each entry of UserDataFields overwrites the user-defined
                                    // field with the same key. Fields not in the dictionary keep
                                    // their stored values.
                                    orderRecommendation.UDFItems.Item(userData.Key).Value = userData.Value;
                                }

                                // A nonzero result from Update is turned into an exception, which
                                // ends processing of the remaining orders.
                                if (orderRecommendation.Update() != 0)
                                    throw new Exception("Processed order recommendation updating failure.");
                            }
                            else
                                throw new Exception("Processed order recommendation updating failure.");
                        }
                        else
                        {
                            // A new record stores the document number and vendor code before Add,
                            // which links it to this order's recommendation and vendor.
                            orderRecommendation.U_OrdRcmDocNo = order.DocumentNo;
                            orderRecommendation.U_CardCode = order.VendorCode;

                            foreach (var userData in order.UserDataFields)
                            {
                                orderRecommendation.UDFItems.Item(userData.Key).Value = userData.Value;
                            }

                            if (orderRecommendation.Add() != 0)
                                throw new Exception("Processed order recommendation updating failure.");
                        }
                    }
                    else if (order.DocumentNo > 0)
                    {
                        // Non-create orders only update a record that already exists. When no code
                        // is found, nothing is written for that order.
                        IOrderRecommendation orderRecommendation = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ORCM) as IOrderRecommendation;
                        string _code = GetOrderRecommendationCode(order.DocumentNo, order.VendorCode);

                        if (!string.IsNullOrEmpty(_code))
                        {
                            if (orderRecommendation.GetByKey(_code) == 0)
                            {
                                foreach (var userData in order.UserDataFields)
                                {
                                    orderRecommendation.UDFItems.Item(userData.Key).Value = userData.Value;
                                }

                                if (orderRecommendation.Update() != 0)
                                    throw new Exception("Processed order recommendation updating failure.");
                            }
                            else
                                throw new Exception("Processed order recommendation updating failure.");
                        }
                    }
                }
            }
            catch
            {
                // The bare throw rethrows the original exception with its stack trace, so this
                // catch does not change what the caller sees.
                throw;
            }
        }
        /// <summary>
        /// Single-order form of the list overload, with the same branches, quantity step and
        /// failure rules applied to one order.
        /// </summary>
        public static void UpdateRecommendationData(OrderData order)
        {
            try
            {
                if (order.Create && order.DocumentNo > 0)
                {
                    try
                    {
                        new MRPBaseQueries().UpdateRecommendationQuantity("", order.DocumentNo, order.Quantity * order.ItemsPerUnit);
                        if (IsRecommendationQuantityZero(order.DocumentNo))
                            new MRPBaseQueries().UpdateRecommendationStatus("", order.DocumentNo);
                    }
                    catch { }
                    IOrderRecommendation orderRecommendation = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ORCM) as IOrderRecommendation;
                    string _code = GetOrderRecommendationCode(order.DocumentNo, order.VendorCode);

                    if (!string.IsNullOrEmpty(_code))
                    {
                        if (orderRecommendation.GetByKey(_code) == 0)
                        {
                            foreach (var userData in order.UserDataFields)
                            {
                                orderRecommendation.UDFItems.Item(userData.Key).Value = userData.Value;
                            }

                            if (orderRecommendation.Update() != 0)
                                throw new Exception("Processed order recommendation updating failure.");
                        }
                        else
                            throw new Exception("Processed order recommendation updating failure.");
                    }
                    else
                    {
                        orderRecommendation.U_OrdRcmDocNo = order.DocumentNo;
                        orderRecommendation.U_CardCode = order.VendorCode;

                        foreach (var userData in order.UserDataFields)
                        {
                            orderRecommendation.UDFItems.Item(userData.Key).Value = userData.Value;
                        }

                        if (orderRecommendation.Add() != 0)
                            throw new Exception("Processed order recommendation updating failure.");
                    }
                }
                else if (order.DocumentNo > 0)
                {
                    IOrderRecommendation orderRecommendation = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ORCM) as IOrderRecommendation;
                    string _code = GetOrderRecommendationCode(order.DocumentNo, order.VendorCode);

                    if (!string.IsNullOrEmpty(_code))
                    {
                        if (orderRecommendation.GetByKey(_code) == 0)
                        {
                            foreach (var userData in order.UserDataFields)
                            {
                                orderRecommendation.UDFItems.Item(userData.Key).Value = userData.Value;
                            }

                            if (orderRecommendation.Update() != 0)
                                throw new Exception("Processed order recommendation updating failure.");
                        }
                        else
                            throw new Exception("Processed order recommendation updating failure.");
                    }
                }
            }
            catch
            {
                // Rethrows unchanged, as in the list overload.
                throw;
            }
        }

        /// <summary>
        /// Orders without Create set or without a RecommendationId are skipped. Every failure
        /// inside an order's block is swallowed, so one bad record never stops the rest.
        /// </summary>
        public static void UpdateNewMrpRecommendationData(List<OrderData> orders)
        {
            try
            {
                foreach (OrderData order in orders)
                {
                    if (order.Create && !string.IsNullOrEmpty(order.RecommendationId))
                    {
                        try
                        {
                            // The MRPORCM document is looked up by the order's RecommendationId.
                            // When GetByKey returns nonzero, the order is passed over silently.
                            IMRPOrderRecomendations mrpOrderRecommendation = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MRPORCM);
                            if (mrpOrderRecommendation.GetByKey(order.RecommendationId) == 0)
                            {
                                // Remaining quantity is the recommended inventory quantity minus
                                // what earlier orders already opened.
                                double _qtyLeft = mrpOrderRecommendation.U_InvntQty - mrpOrderRecommendation.U_OpenInvntQty;
                                double _qual;
                                // An empty group code or "-1" takes Quantity as already in
                                // inventory units. Any other group multiplies it by ItemsPerUnit.
                                if (string.IsNullOrEmpty(order.DefaultUnitOfMeasureGroupCode) || order.DefaultUnitOfMeasureGroupCode == "-1")
                                    _qual = order.Quantity;
                                else
                                    _qual = order.Quantity * order.ItemsPerUnit;

                                // For example, U_InvntQty 100, U_OpenInvntQty 60 and an order of 5
                                // × 8 = 40 leaves 40 - 40 = 0, so the record becomes rsDone with
                                // 100 opened. An order of 30 leaves 10 and marks it rsInProcess.
                                if (_qtyLeft - _qual <= 0)
                                {
                                    // The opened quantity grows in both branches, even when the
                                    // order goes past what remained.
                                    mrpOrderRecommendation.U_OpenInvntQty += _qual;
                                    mrpOrderRecommendation.U_Opened = RecommendationStatus.rsDone;
                                }
                                else
                                {
                                    mrpOrderRecommendation.U_OpenInvntQty += _qual;
                                    mrpOrderRecommendation.U_Opened = RecommendationStatus.rsInProcess;
                                }
                                // The result of Update is not checked, so a failed save goes
                                // unreported.
                                mrpOrderRecommendation.Update();
                            }
                        }
                        catch { }
                    }
                }
            }
            catch
            {
                // Only exceptions from outside the per-order try reach this rethrow, such as a
                // null orders list.
                throw;
            }
        }
    }
}
