/*
 * Reads MRP recommendations matching a set of conditions from the database and returns them as a
 * list of Mrp25Recommendation objects. GetRecommendationsQuery turns the conditions into query
 * text on a fresh QueryManager, which then executes it. Each row of the resulting record set is
 * copied field by field into a new recommendation object, with numeric columns converted to
 * double.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    partial class OrderRecommendationDataTransferer
    {

        /// <summary>
        /// Pobiera rekomendacje zgodnie z warunkiami
        /// </summary>
        [Log]
        internal List<Mrp25Recommendation> GetRecommendations(Dictionary<string, string> conditions)
        {
            // An empty list is returned when nothing matches, so callers get an empty list rather
            // than null.
            var result = new List<Mrp25Recommendation>(1);
            var queryManager = new QueryManager();
            // The same QueryManager instance is handed to the query builder, and CommandText must
            // be set before Execute is called below.
            queryManager.CommandText = GetRecommendationsQuery(conditions, queryManager);
            // The using block disposes the record set even when reading a field throws partway
            // through the rows.
            using (var recSet = queryManager.Execute())
            {
                // The row count is read once and drives the loop, so rows are walked by index with
                // an explicit cursor move rather than by testing for end of data.
                int recordCount = recSet.RecordCount;
                if (recordCount == 0) return result;
                else
                for (int i = 0; i < recordCount; i++)
                {
                    var mrpRecommendation = new Mrp25Recommendation();

                    // Each Fields.Item call reads the named column of the row the cursor is
                    // currently on.
                    mrpRecommendation.RecommendationId = recSet.Fields.Item("RecommendationId").Value;
                    mrpRecommendation.DocumentType = recSet.Fields.Item("DocumentType").Value;
                    mrpRecommendation.ItemCode = recSet.Fields.Item("ItemCode").Value;
                    mrpRecommendation.ItemName = recSet.Fields.Item("ItemName").Value;
                    // InvariantCulture makes string values parse with a dot as the decimal
                    // separator whatever the machine culture, so "12.5" becomes 12.5. A null value
                    // converts to 0, while a DBNull value throws InvalidCastException.
                    mrpRecommendation.InventoryQuantity = Convert.ToDouble(recSet.Fields.Item("InventoryQuantity").Value, System.Globalization.CultureInfo.InvariantCulture);
                    mrpRecommendation.AlreadyCreatedQuantity = Convert.ToDouble(recSet.Fields.Item("AlreadyCreatedQuantity").Value, System.Globalization.CultureInfo.InvariantCulture);
                    mrpRecommendation.InventoryUoM = recSet.Fields.Item("InventoryUoM").Value;
                    mrpRecommendation.RevisionCode = recSet.Fields.Item("RevisionCode").Value;
                    mrpRecommendation.RevisionName = recSet.Fields.Item("RevisionName").Value;
                    mrpRecommendation.DueDate = recSet.Fields.Item("DueDate").Value;
                    mrpRecommendation.VendorCode = recSet.Fields.Item("VendorCode").Value;
                    mrpRecommendation.VendorName = recSet.Fields.Item("VendorName").Value;
                    mrpRecommendation.VendorPrice = Convert.ToDouble(recSet.Fields.Item("VendorPrice").Value, System.Globalization.CultureInfo.InvariantCulture);
                    mrpRecommendation.VendorCurrency = recSet.Fields.Item("VendorCurrency").Value;
                    // ToString turns the group id into text whatever type the column has; a null
                    // value here would throw.
                    mrpRecommendation.UoMBaseGroupId = (recSet.Fields.Item("GroupBaseUoMId").Value).ToString();
                    mrpRecommendation.UoMBaseGroup = recSet.Fields.Item("GroupBaseUoM").Value;
                    mrpRecommendation.PurchaseUoMCode = recSet.Fields.Item("PurchaseUoMCode").Value;
                    mrpRecommendation.PurchaseUoMName = recSet.Fields.Item("PurchaseUoMName").Value;
                    mrpRecommendation.PurchaseUoMQtyToBaseUoMQty = Convert.ToDouble(recSet.Fields.Item("PurchaseUoMToBaseUoMQty").Value, System.Globalization.CultureInfo.InvariantCulture);
                    mrpRecommendation.PurchaseUoMCost = Convert.ToDouble(recSet.Fields.Item("PurchaseUoMCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    mrpRecommendation.InventoryUoMCode = recSet.Fields.Item("InventoryUoMCode").Value;
                    mrpRecommendation.InventoryUoMName = recSet.Fields.Item("InventoryUoMName").Value;
                    mrpRecommendation.InventoryUoMQtyToBaseUoMQty = Convert.ToDouble(recSet.Fields.Item("InventoryUoMToBaseUoMQty").Value, System.Globalization.CultureInfo.InvariantCulture);
                    mrpRecommendation.InventoryUoMCost = Convert.ToDouble(recSet.Fields.Item("InvnentoryUoMCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    mrpRecommendation.SalesUoMCode = recSet.Fields.Item("SalesUoMCode").Value;
                    mrpRecommendation.SalesUoMName = recSet.Fields.Item("SalesUoMName").Value;
                    mrpRecommendation.SalesUoMQtyToBaseUoMQty = Convert.ToDouble(recSet.Fields.Item("SalesUoMToBaseUoMQty").Value, System.Globalization.CultureInfo.InvariantCulture);
                    mrpRecommendation.SalesUoMCost = Convert.ToDouble(recSet.Fields.Item("SalesUoMCost").Value, System.Globalization.CultureInfo.InvariantCulture);
                    mrpRecommendation.FromWarehouseCode = recSet.Fields.Item("FromWarehouse").Value;
                    mrpRecommendation.ToWarehouseCode = recSet.Fields.Item("ToWarehouse").Value;

                    result.Add(mrpRecommendation);
                    // Advancing the cursor after each row is required, otherwise every iteration
                    // would re-read the first row and produce duplicates.
                    recSet.MoveNext();
                }
            }
            return result;
        }

    }
}
