/*
 * Keeps MRP and order recommendation records in step with orders created from recommendations, and
 * checks whether inventory transfer and purchase request orders would be accepted. After creation,
 * UpdateRecommendationData lowers the MRP recommendation quantity and then adds or updates an
 * order recommendation record. The record is found through GetOrderRecommendationCode by document
 * number and vendor code. The UpdateNewMrpRecommendationData overloads add the ordered quantity to
 * an MRP recommendation's opened total and mark it closed or partially closed. The validators
 * build a one-line DI API document from an order and report a ValidationCode based on whether Add
 * returns zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbobsCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries.OrderRecommendation;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Citrix;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.OrderRecommendation;
using CylaLia.ProcessForce.API.Documents.MRPOrderRecomendations;
using CylaLia.ProcessForce.API.Queries.MRP;

namespace CylaLia.ProcessForce.Tools.Validators
{
    internal partial class OrderRecommendationValidator
    {

         /// <summary>
         /// Only runs for an order marked for creation with a RecommendationId. Any exception
         /// inside is caught and dropped, so callers never see a failure from this method.
         /// </summary>
         [Log]
        public static void UpdateNewMrpRecommendationData(OrderData order)
        {
            if (order.Create && !string.IsNullOrEmpty(order.RecommendationId))
            {
                try
                {
                    IMRPOrderRecomendations objMrpRec = UdoFactoryClass.CreateDocument("", ObjectTypes.MRPORCM);
                    if (objMrpRec.GetByKey(order.RecommendationId) == (int)BoOperationResult.Success)
                    {
                        // Remaining quantity is the recommended inventory quantity minus what
                        // earlier orders have already opened against it.
                        double openedQty = objMrpRec.U_InvntQty - objMrpRec.U_OpenInvntQty;
                        // With no unit of measure group, or group "-1", the quantity is used as
                        // is; otherwise it becomes inventory units. Example: Quantity 5 and
                        // ItemsPerUnit 12 give 60.
                        double orderQty = string.IsNullOrEmpty(order.DefaultUnitOfMeasureGroupCode) || order.DefaultUnitOfMeasureGroupCode == "-1" ? order.Quantity : order.Quantity * order.ItemsPerUnit;

                        // Example: U_InvntQty 100 and U_OpenInvntQty 40 leave 60. An order of 60
                        // gives 60-60=0, so Closed with 100 opened. An order of 5 leaves 55, so
                        // Partially_Closed with 45 opened. An order larger than what remains also
                        // closes it.
                        if (openedQty - orderQty <= 0)
                        {
                            objMrpRec.U_OpenInvntQty += orderQty;
                            objMrpRec.U_Opened = API.Enumerators.RecommendationStatus.Closed;
                        }
                        else
                        {
                            objMrpRec.U_OpenInvntQty += orderQty;
                            objMrpRec.U_Opened = API.Enumerators.RecommendationStatus.Partially_Closed;
                        }

                        objMrpRec.Update();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns the Code of the first order recommendation row matching the document number and
        /// card code, or an empty string when none matches.
        /// </summary>
        private static string GetOrderRecommendationCode(int docNo, string cardCode)
        {
            // The null-replacement function is chosen per database type, ifnull on HANA and isnull
            // otherwise, so rows with a null card code match an empty cardCode.
            var queryManager = new QueryManager { CommandText = string.Format(@"Select ""Code"" from ""@DORBEFEN_ORCM"" where ""U_OrdRcmDocNo""=@DocNo and {0}(""U_CardCode"",'')=@CardCode", ConnectionHolder.DbType == DatabaseType.HANA ? "ifnull" : "isnull") };
            queryManager.AddParameter("DocNo", docNo);
            queryManager.AddParameter("CardCode", cardCode);

            using (var CTRecordset = queryManager.Execute())
                return CTRecordset.RecordCount == 0
                    ? ""
                    : CTRecordset.Fields.Item("Code").Value;
        }
        /// <summary>
        /// Updates data on MRP engine.
        /// </summary>
        /// <param name="orders">Elements of orders for updating.</param>
        /// <param name="createdRowNo">List of created documents row numbers to update.</param>
        [Log]
        public static void UpdateRecommendationData(List<OrderData> orders, List<int> createdRowNo)
        {
            var failures = new List<Exception>();
            // Only orders marked for creation whose RowNo appears in createdRowNo are processed.
            // One order's failure is collected and the loop goes on to the next order.
            foreach (var order in orders.Where(o => o.Create && createdRowNo.Contains(o.RowNo)))
            {
                try
                {
                    // Errors from the MRP quantity and status queries are swallowed here, so the
                    // order recommendation record below is still written.
                    try
                    {
                        var queries = new MRPBaseQueries();
                        // The amount passed is Quantity times ItemsPerUnit. Once the
                        // recommendation's quantity reaches zero, its status query is also run.
                        queries.UpdateRecommendationQuantity("", order.DocumentNo, order.Quantity * order.ItemsPerUnit);
                        if (IsRecommendationQuantityZero(order.DocumentNo))
                            queries.UpdateRecommendationStatus("", order.DocumentNo);
                    }
                    catch
                    { }

                    var orderRecommendation = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderRecommendation) as IOrderRecommendation;
                    var code = GetOrderRecommendationCode(order.DocumentNo, order.VendorCode);

                    // An existing record (non-empty code) is loaded and has its user-defined
                    // fields overwritten. Otherwise a new record is added keyed by document number
                    // and vendor code.
                    if (!string.IsNullOrEmpty(code))
                    {
                        if (orderRecommendation.GetByKey(code) == (int)BoOperationResult.Success)
                        {
                            foreach (var key in order.UserDataFields)
                                orderRecommendation.UDFItems.Item(key.Key).Value = key.Value;

                            if (orderRecommendation.Update() != 0)
                                throw new Exception("Processed order recommendation updating failure.");
                        }
                        else
                        {
                            // A code that was found but cannot be loaded counts as a failure for
                            // this order, the same as a failed Update.
                            throw new Exception("Processed order recommendation updating failure.");
                        }
                    }
                    else
                    {
                        orderRecommendation.U_OrdRcmDocNo = order.DocumentNo;
                        orderRecommendation.U_CardCode = order.VendorCode;
                        foreach (var key in order.UserDataFields)
                            orderRecommendation.UDFItems.Item(key.Key).Value = key.Value;

                        if (orderRecommendation.Add() != 0)
                            throw new Exception("Processed order recommendation updating failure.");

                    }

                }
                catch (Exception ex)
                {
                    failures.Add(ex);
                }
            }
            // All per-order exceptions are raised together after the loop, so orders processed
            // before a failure stay written.
            if (failures.Count > 0)
                throw new AggregateException(failures);
        }
        /// <summary>
        /// List form of the single-order update: applies each created order that has a
        /// recommendation id, using the same closing rule. Failures are collected per order and
        /// reported together once all orders have been processed.
        /// </summary>
        [Log]
        public static void UpdateNewMrpRecommendationData(List<OrderData> orders, List<int> createdRowNo)
        {
            var failures = new List<Exception>();
            // Filters in the same way as UpdateRecommendationData, and also skips orders without a
            // RecommendationId.
            foreach (OrderData order in orders.Where(o => o.Create && createdRowNo.Contains(o.RowNo)).Where(o => !string.IsNullOrEmpty(o.RecommendationId)))
            {
                try
                {
                    IMRPOrderRecomendations objMrpRec = UdoFactoryClass.CreateDocument("", (ObjectTypes)131);
                    if (objMrpRec.GetByKey(order.RecommendationId) == (int)BoOperationResult.Success)
                    {
                        double openedQty = objMrpRec.U_InvntQty - objMrpRec.U_OpenInvntQty;
                        double orderQty = string.IsNullOrEmpty(order.DefaultUnitOfMeasureGroupCode) || order.DefaultUnitOfMeasureGroupCode == "-1" ? order.Quantity : order.Quantity * order.ItemsPerUnit;

                        if (openedQty - orderQty <= 0)
                        {
                            objMrpRec.U_OpenInvntQty += orderQty;
                            objMrpRec.U_Opened = API.Enumerators.RecommendationStatus.Closed;
                        }
                        else
                        {
                            objMrpRec.U_OpenInvntQty += orderQty;
                            objMrpRec.U_Opened = API.Enumerators.RecommendationStatus.Partially_Closed;
                        }

                        // Unlike the single-order overload, a non-zero Update result here is
                        // turned into an exception and collected.
                        if (objMrpRec.Update() != 0)
                            throw new Exception("MRP recommendation updating failure.");
                    }

                }
                catch (Exception ex)
                {
                    failures.Add(ex);
                }
            }
            if (failures.Count > 0)
                throw new AggregateException(failures);
        }
              
        /// <summary>
        /// Builds a multi-line, human-readable report of an order's fields for error messages.
        /// Dates are formatted as yyyy-MM-dd.
        /// </summary>
        private static string GetErrorDetails(int rowNo, OrderData order, Exception ex)
        {
            var builder = new StringBuilder();
            builder.AppendLine("An unexpected error occurred while one of the documents recommended by the Order Recommendation form was creating.");
            builder.AppendLine();
            builder.AppendLine("Document details:");
            builder.AppendLine($"  Row No.: {rowNo}");
            // An OrderType not listed below writes no "Order Type" line at all.
            switch (order.OrderType)
            {
                case OrderType.InventoryTransferRequest:
                    builder.AppendLine("  Order Type: Inventory Transfer Request");
                    break;

                case OrderType.ManufacturingOrder:
                    builder.AppendLine("  Order Type: Manufacturing Order");
                    break;

                case OrderType.PurchaseOrder:
                    builder.AppendLine("  Order Type: Purchase Order");
                    break;

                case OrderType.PurchaseQuotation:
                    builder.AppendLine("  Order Type: Purchase Quotation");
                    break;

                case OrderType.PurchaseRequest:
                    builder.AppendLine("  Order Type: Purchase Request");
                    break;
            };
            builder.AppendLine($"  Item Code: {order.ItemCode}");
            builder.AppendLine($"  Quantity: {order.Quantity}");
            builder.AppendLine($"  Revision Code: {order.RevisionCode}");
            builder.AppendLine($"  Release Date: {order.ReleaseDate.ToString("yyyy-MM-dd")}");
            builder.AppendLine($"  Due Date: {order.DueDate.ToString("yyyy-MM-dd")}");
            builder.AppendLine($"  Vendor Code: {order.VendorCode}");
            builder.AppendLine($"  Unit Price: {order.PriceUnit}");
            builder.AppendLine($"  Discount %: {order.Discount}");
            builder.AppendLine($"  Warehouse Code: {order.WarehouseCode}");

            // With a null exception, the report ends after the document details.
            if (ex != null)
            {
                builder.AppendLine();
                builder.AppendLine("Exception details:");
                builder.AppendLine("  " + ex.Message);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Checks run in order and the first failing one returns its code: creation flag, order
        /// type, source warehouse, then destination warehouse.
        /// </summary>
        private static ValidationCode ValidateInventoryTransferRequest(OrderData data)
        {
            if (!data.Create)
                return ValidationCode.OrderIsNotCheckedForCreation;

            if (data.OrderType != OrderType.InventoryTransferRequest)
                return ValidationCode.InvalidOrderTypeError;

            if (string.IsNullOrEmpty(data.FromWarehouseCode))
                return ValidationCode.SourceWarehouseNotDefined;

            if (string.IsNullOrEmpty(data.WarehouseCode))
                return ValidationCode.DestinationWarehouseNotDefined;

            try
            {
                // A stock transfer is built from the order with both header and line warehouses
                // set. The company date is used for both document and due dates.
                StockTransfer itr = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oStockTransfer);
                itr.CardCode = data.VendorCode;
                itr.DocDate = ConnectionHolder.GetCompanyDate();
                itr.DueDate = ConnectionHolder.GetCompanyDate();
                itr.FromWarehouse = data.FromWarehouseCode;
                itr.ToWarehouse = data.WarehouseCode;
                itr.Lines.SetCurrentLine(0);
                itr.Lines.ItemCode = data.ItemCode;
                itr.Lines.Quantity = data.Quantity;
                itr.Lines.FromWarehouseCode = data.FromWarehouseCode;
                itr.Lines.WarehouseCode = data.WarehouseCode;
                itr.Lines.Add();
                // The result depends only on whether Add returns zero. Any exception is rethrown
                // with an "Inventory Transfer validation failure" prefix, and the original is kept
                // as the inner exception.
                return itr.Add() == 0 ? ValidationCode.InventoryTransferRequestValid : ValidationCode.InventoryTransferRequestValidationErrorCode;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Inventory Transfer validation failure: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Same pattern as the transfer validator, but the only field checked before building the
        /// document is the vendor code.
        /// </summary>
        private static ValidationCode ValidatePurchaseRequest(OrderData data)
        {
            if (!data.Create)
                return ValidationCode.OrderIsNotCheckedForCreation;

            if (data.OrderType != OrderType.PurchaseRequest)
                return ValidationCode.InvalidOrderTypeError;

            if (string.IsNullOrEmpty(data.VendorCode))
                return ValidationCode.VendorCodeNotDefined;

            try
            {
                Documents docPurchaseRequest = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oPurchaseRequest);

                docPurchaseRequest.DocDate = ConnectionHolder.GetCompanyDate();
                docPurchaseRequest.DocDueDate = data.DueDate;
                docPurchaseRequest.RequriedDate = ConnectionHolder.GetCompanyDate();
                // The requester is the user name of the current company connection. The request,
                // tax, document and line required dates all use the company date.
                docPurchaseRequest.Requester = ConnectionHolder.GetCompany().UserName;
                docPurchaseRequest.TaxDate = ConnectionHolder.GetCompanyDate();

                // lines
                docPurchaseRequest.Lines.SetCurrentLine(0);
                docPurchaseRequest.Lines.ItemCode = data.ItemCode;
                docPurchaseRequest.Lines.Quantity = data.Quantity;
                docPurchaseRequest.Lines.WarehouseCode = data.WarehouseCode;
                docPurchaseRequest.Lines.RequiredDate = ConnectionHolder.GetCompanyDate();

                // An empty or "0" agreement id skips the link. Otherwise the id is parsed as an
                // integer and GetBlanketAgreementId is asked for the agreement number, which is
                // set only when a non-empty value comes back.
                if (!string.IsNullOrEmpty(data.BlanketAgreementId) && data.BlanketAgreementId != "0")
                {
                    // A non-numeric BlanketAgreementId makes Convert.ToInt32 throw. That lands in
                    // the catch below and surfaces as a "Purchase Request validation failure".
                    var adBEId = GetBlanketAgreementId(Convert.ToInt32(data.BlanketAgreementId));
                    if (!string.IsNullOrEmpty(adBEId))
                        docPurchaseRequest.Lines.AgreementNo = Convert.ToInt32(adBEId);
                }

                docPurchaseRequest.Lines.Add();
                // Returns PurchaseRequestValid only when Add returns zero. Every other
                // non-exception result becomes PurchaseRequestValidationErrorCode.
                return docPurchaseRequest.Add() == 0 ? ValidationCode.PurchaseRequestValid : ValidationCode.PurchaseRequestValidationErrorCode;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Purchase Request validation failure: {0}", ex.Message), ex);
            }
        }
    }
}
