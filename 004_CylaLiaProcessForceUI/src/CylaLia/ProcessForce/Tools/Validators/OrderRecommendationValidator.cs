/*
 * Reads order-recommendation data from the database through QueryManager and MRPBaseQueries, and
 * routes an order to a validation method chosen by its type. Each reader gets a CTRecordset,
 * disposes it in a using block, and copies fields row by row into plain objects. The two
 * recommendation readers both return lists of ProcessedOrderRecommendation with a document id and
 * card code. One reads from the MRP open-recommendation query and the other from the
 * @DORBEFEN_ORCM table.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.MRP;

namespace CylaLia.ProcessForce.Tools.Validators
{
    partial class OrderRecommendationValidator
    {
        internal static string GetBlanketAgreementId(int docNo)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OOAT";
            qm.SetSimpleResultFields("AbsID");
            qm.SetSimpleWhereFields("Number");

            // docNo is the value for the single Number where field set above, so only OOAT rows
            // with that Number are returned.
            CTRecordset rs = qm.ExecuteSimpleParameters("", docNo);
            using (rs)
            {
                if (rs.RecordCount == 0)
                {
                    // No match gives an empty string rather than null, so callers must test for ""
                    // to detect a missing agreement.
                    return "";
                }

                // Only the current first row's AbsID is read; any further matching rows are
                // ignored.
                return rs.Fields.Item("AbsID").Value.ToString();
            }
        }

        public static ValidationCode ValidateOrder(OrderData data, List<OrderData> ordRcms)
        {
            switch (data.OrderType)
            {
                case OrderType.PurchaseOrder:
                    // Only purchase orders get the full recommendation list; the other validators
                    // see just the single order.
                    return ValidatePurchaseOrder(data, ordRcms);
                case OrderType.ManufacturingOrder:
                    return ValidateManufacturingOrder(data);
                case OrderType.InventoryTransferRequest:
                    return ValidateInventoryTransferRequest(data);
                case OrderType.PurchaseRequest:
                    return ValidatePurchaseRequest(data);
            }

            // Any order type not matched above, not just quotations, falls through to purchase
            // quotation validation.
            return ValidatePurchaseQuotation(data);
        }

        /// <summary>
        /// Open orders.
        /// </summary>        
        public static List<ProcessedOrderRecommendation> GetOpenRecommendationData()
        {
            try
            {
                CTRecordset rs = new MRPBaseQueries().GetOpenRecommendationData("", "O");
                using (rs)
                {
                    int rc = rs.RecordCount;

                    if (rc == 0)
                    {
                        return new List<ProcessedOrderRecommendation>();
                    }

                    List<ProcessedOrderRecommendation> docs = new List<ProcessedOrderRecommendation>();

                    // The loop runs exactly RecordCount times, calling MoveNext after each row, so
                    // with rc = 3 it reads rows 0, 1 and 2.
                    for (int i = 0; i < rc; i++)
                    {
                        ProcessedOrderRecommendation ret = new ProcessedOrderRecommendation();
                        ret.DocumentId = rs.Fields.Item("DocEntry").Value;

                        ret.CardCode = rs.Fields.Item("U_CardCode").Value;

                        docs.Add(ret);
                        rs.MoveNext();
                    }

                    return docs;
                }
            }
            catch (Exception e)
            {
                // The original exception stays as the inner exception, so its stack trace is kept.
                throw new Exception(string.Format("Recommendation data retrieving failure: {0}", e.Message), e);
            }
        }

        public static List<ProcessedOrderRecommendation> GetProcessedRecommendationData()
        {
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_ORCM";
                qm.SetSimpleResultFields("U_OrdRcmDocNo", "U_CardCode");

                // No where fields are set, so no filter values are passed and every row of the
                // table comes back.
                CTRecordset rs = qm.ExecuteSimpleParameters("");
                using (rs)
                {
                    if (rs.RecordCount == 0)
                    {
                        return new List<ProcessedOrderRecommendation>();
                    }

                    List<ProcessedOrderRecommendation> docs = new List<ProcessedOrderRecommendation>();

                    // Unlike the open-data reader, this loop stops on EoF instead of counting
                    // RecordCount rows.
                    while(!rs.EoF)
                    {
                        ProcessedOrderRecommendation ret = new ProcessedOrderRecommendation();
                        ret.DocumentId = rs.Fields.Item("U_OrdRcmDocNo").Value;

                        ret.CardCode = rs.Fields.Item("U_CardCode").Value;

                        docs.Add(ret);
                        rs.MoveNext();
                    }

                    return docs;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Processed recommendation data retrieving failure: {0}", e.Message), e);
            }
        }
    }
}
