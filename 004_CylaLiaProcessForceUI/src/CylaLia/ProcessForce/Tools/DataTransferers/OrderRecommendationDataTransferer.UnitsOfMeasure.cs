/*
 * Looks up price and unit-of-measure data for items in order recommendations. The unit-of-measure
 * methods first check the shared ItemsUnitsOfMeasure dictionary, keyed by item code. When an item
 * is not cached, the two code lookups fall back to a database query read through a disposable
 * CTRecordset. A query that returns no rows gives an empty string or an empty PriceListData rather
 * than an exception, and any exception is rethrown to the caller.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.MRP;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    partial class OrderRecommendationDataTransferer
    {
        /// <summary>
        /// Reads Price and Currency from the first row of the business partner price list query. If
        /// there are no rows, the caller gets a PriceListData with its default values.
        /// </summary>
        internal static PriceListData GetBusinessPartnerPrice(string bpCode, string itemCode)
        {
            try
            {
                using (CTRecordset recordset = new MRPBaseQueries().GetPriceBasedOnBusinessPartnerPriceList("", bpCode, itemCode))
                {
                    if (recordset.RecordCount == 0)
                        return new PriceListData();
                    else
                        return new PriceListData() { Price = recordset.Fields.Item("Price").Value, Currency = recordset.Fields.Item("Currency").Value };
                }
            }
            catch(Exception ex) { throw; }
        }

        internal string GetDefaultUnitOfMeasureGroupCode(string itemCode)
        {
            try
            {
                // A cached item is answered from memory. The group id is converted to text so that
                // both paths return a string.
                if (ItemsUnitsOfMeasure.ContainsKey(itemCode))
                    return ItemsUnitsOfMeasure[itemCode].UnitOfMeasureGroupId.ToString();
                // Builds a single-table query on OITM that selects UgpEntry where ItemCode equals
                // the given code.
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OITM";
                qm.SetSimpleResultFields(new string[] { "UgpEntry" });
                qm.SetSimpleWhereFields("ItemCode");
                using (CTRecordset recordset = qm.ExecuteSimpleParameters("", itemCode))
                {
                    if (recordset.RecordCount == 0)
                        return "";
                    else
                        return recordset.Fields.Item("UgpEntry").Value.ToString();
                }
            }
            catch (Exception ex) { throw; }
        }

        public static string GetDefaultUnitOfMeasureCode(string itemCode, bool isPurchasingDocument)
        {
            try
            {
                if (ItemsUnitsOfMeasure.ContainsKey(itemCode))
                {
                    // Purchasing documents use the purchase unit and all other documents use the
                    // inventory unit. The same choice is repeated for the query result below.
                    if(isPurchasingDocument)
                        return ItemsUnitsOfMeasure[itemCode].PurchaseUnitOfMeasureCode;
                    else
                        return ItemsUnitsOfMeasure[itemCode].InventoryUnitOfMeasureCode;
                }

                using (CTRecordset recordset = new MRPBaseQueries().GetItemBaseUnitCode("", itemCode))
                {
                    if (recordset.RecordCount == 0)
                        return "";
                    else
                        if (isPurchasingDocument)
                        return recordset.Fields.Item("PurchaseUomCode").Value;
                    else
                        return recordset.Fields.Item("InventoryUomCode").Value;
                }
            }
            catch (Exception ex) { throw; }
        }

        public static UnitOfMeasure GetUnitOfMeasure(string itemCode, string measureCode)
        {
            try
            {
                string code = measureCode;
                UnitOfMeasure ret = null;
                // Only the cache is searched here, so an uncached item, or a code that is not in
                // its list, returns null. If codes repeat, FirstOrDefault keeps the first match.
                if (ItemsUnitsOfMeasure.ContainsKey(itemCode))
                    ret = ItemsUnitsOfMeasure[itemCode].UnitsOfMeasure.Where(x=>x.Code == code).FirstOrDefault();

                return ret;
            }
            catch (Exception ex) { throw; }
        }
    }
}
