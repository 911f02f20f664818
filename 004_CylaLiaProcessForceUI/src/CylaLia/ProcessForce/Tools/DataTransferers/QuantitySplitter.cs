/*
 * Splits an item's inventory quantity into a list of MrpQuantityData intervals that respect the
 * item's minimum and maximum order quantities, which are read from the OITM table. The constructor
 * looks up the item's unit-of-measure group and its order limits once. GetQuantityIntervals then
 * runs Calculate, which rebuilds the shared QuantityIntervals list from Quantity and those limits.
 * Each interval carries the inventory amount and, when the item has a group containing the
 * purchasing unit, that amount divided by the item's NumInBuy value; otherwise it carries the same
 * amount twice. Rows flagged as inventory transfer requests skip the limits and come back as one
 * interval.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    [Log]
    internal class QuantitySplitter
    {
        public string ItemCode { get; private set; }
        public double Quantity { get; set; }
        /// <summary>
        /// Both limits are fixed at construction. Calculate treats zero as "no limit" and picks its
        /// case from which of the two are zero.
        /// </summary>
        public double MinimumQuantity { get; private set; }
        public double MaximumQuantity { get; private set; }
        /// <summary>
        /// Cleared and refilled by each Calculate call, so its contents reflect only the latest
        /// GetQuantityIntervals call.
        /// </summary>
        public List<MrpQuantityData> QuantityIntervals { get; set; }
        public string InventoryUnitOfMeasureCode { get; set; }
        public string PurchasingUnitOfMeasureCode { get; set; }
        public int UnitOfMeasureGroupId { get; set; }
        public UnitOfMeasureGroup UnitOfMeasureGroupData { get; set; }
        public bool IsInventoryTransferRequestRow { get; set; }

        public QuantitySplitter(string itemCode, double inventoryQuantity, string inventoryUoM, string purchaseUoM, bool isInventoryTransferRequest = false)
        {
            // A null or empty code throws before any lookup, since both OITM queries filter on
            // ItemCode.
            if (string.IsNullOrEmpty(itemCode))
            {
                throw new InvalidItemCodeException();
            }
            ItemCode = itemCode;
            Quantity = inventoryQuantity;
            QuantityIntervals = new List<MrpQuantityData>(1);
            InventoryUnitOfMeasureCode = inventoryUoM;
            PurchasingUnitOfMeasureCode = purchaseUoM;
            // ItemCode must be assigned before this lookup, and IsInventoryTransferRequestRow
            // before InitializeQuantities, because both methods read those properties.
            UnitOfMeasureGroupId = GetDefaultUnitOfMeasureGroupCode();
            // The group object only gets its identifier here; its unit list is loaded later by
            // Retrieve in Calculate.
            UnitOfMeasureGroupData = new UnitOfMeasureGroup("", UnitOfMeasureGroupId.ToString());
            IsInventoryTransferRequestRow = isInventoryTransferRequest;
            InitializeQuantities();
        }

        private int GetDefaultUnitOfMeasureGroupCode()
        {
            QueryManager q = new QueryManager();
            q.SimpleTableName = "OITM";
            q.SetSimpleResultFields("UgpEntry");
            q.SetSimpleWhereFields("ItemCode");

            using (CTRecordset k = q.ExecuteSimpleParameters("", ItemCode))
            {
                // A missing item yields group 0, which sends Calculate to the branch that does no
                // unit conversion.
                if (k.RecordCount == 0) return 0;
                return k.Fields.Item("UgpEntry").Value;
            }
        }

        private void InitializeQuantities()
        {
            // Transfer request rows get no order limits, so Calculate returns the whole quantity
            // as one interval.
            if (IsInventoryTransferRequestRow)
            {
                MinimumQuantity = 0;
                MaximumQuantity = 0;
                return;
            }
            QueryManager q = new QueryManager();
            q.SimpleTableName = "OITM";
            q.SetSimpleResultFields("MinOrdrQty", "U_MaxOrdrQty");
            q.SetSimpleWhereFields("ItemCode");

            using (CTRecordset k = q.ExecuteSimpleParameters("", ItemCode))
            {
                // Unknown items fall back to zero limits, meaning unlimited in Calculate.
                if (k.RecordCount == 0)
                {
                    MinimumQuantity = 0;
                    MaximumQuantity = 0;
                    return;
                }
                MinimumQuantity = k.Fields.Item("MinOrdrQty").Value;
                MaximumQuantity = k.Fields.Item("U_MaxOrdrQty").Value;
            }
        }

        private void Calculate()
        {
            // Clearing first keeps repeated calls from appending to earlier results.
            QuantityIntervals.Clear();

            UnitOfMeasureGroupData.Retrieve();
            // The purchasing unit is matched by code within the group. If none matches, or the
            // group id is 0, the else branch keeps amounts unconverted.
            var unitOfMeasure = UnitOfMeasureGroupData.UnitOfMeasures.Where(x => x.Code == PurchasingUnitOfMeasureCode).FirstOrDefault();
            if (UnitOfMeasureGroupId > 0 && unitOfMeasure != null)
            {
                // The conversion factor comes from the item's NumInBuy and overwrites BaseQuantity
                // on the matched entry. Each interval's second value is its amount divided by this
                // factor, e.g. 24 with NumInBuy 12 gives 2.
                unitOfMeasure.BaseQuantity = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<double>(string.Empty, "OITM", "NumInBuy", "ItemCode", ItemCode);
                // With both limits zero, the whole quantity is one interval.
                if (MinimumQuantity == 0 && MaximumQuantity == 0)
                {
                    QuantityIntervals.Add(new MrpQuantityData(Quantity, Quantity / unitOfMeasure.BaseQuantity));
                }
                else if (MinimumQuantity == 0 && MaximumQuantity > 0)
                {
                    //Ax > y
                    int quantity = (int)(Quantity / MaximumQuantity);
                    // Example: Quantity 25 with MaximumQuantity 10 gives quantity 2 and
                    // quantityMod 5, so the intervals are 10, 10, 5. A Quantity of 0 yields an
                    // empty list.
                    double quantityMod = Quantity % MaximumQuantity;
                    //Ax = y
                    for (int i = 1; i <= quantity; i++)
                    {
                        QuantityIntervals.Add(new MrpQuantityData(MaximumQuantity, MaximumQuantity / unitOfMeasure.BaseQuantity));
                    }
                    //Ax < y
                    if (quantityMod > 0)
                    {
                        QuantityIntervals.Add(new MrpQuantityData(quantityMod, quantityMod / unitOfMeasure.BaseQuantity));
                    }
                }
                else if (MinimumQuantity > 0 && MaximumQuantity == 0)
                {
                    // A minimum only raises small quantities: 5 with minimum 8 becomes one
                    // interval of 8, while 12 stays 12. A Quantity of 0 still yields one interval
                    // of the minimum.
                    if (Quantity <= MinimumQuantity)
                    {
                        QuantityIntervals.Add(new MrpQuantityData(MinimumQuantity, MinimumQuantity / unitOfMeasure.BaseQuantity));
                    }
                    else
                    {
                        QuantityIntervals.Add(new MrpQuantityData(Quantity, Quantity / unitOfMeasure.BaseQuantity));
                    }
                }
                else if (MinimumQuantity > 0 && MaximumQuantity > 0)
                {
                    // With equal limits every interval is exactly that size: 25 with both limits
                    // at 10 gives 10, 10, 10, because the remainder is rounded up to a full
                    // interval.
                    if (MinimumQuantity == MaximumQuantity)
                    {
                        //Ax > y
                        int quantity = (int)(Quantity / MaximumQuantity);
                        double quantityMod = Quantity % MaximumQuantity;
                        //Ax = y
                        for (int i = 1; i <= quantity; i++)
                        {
                            QuantityIntervals.Add(new MrpQuantityData(MaximumQuantity, MaximumQuantity / unitOfMeasure.BaseQuantity));
                        }
                        //Ax < y
                        if (quantityMod > 0)
                        {
                            QuantityIntervals.Add(new MrpQuantityData(MaximumQuantity, MaximumQuantity / unitOfMeasure.BaseQuantity));
                        }
                    }
                    else
                    {
                        // Within the range the quantity is kept as one interval; below the range
                        // it is raised to the minimum.
                        if (MinimumQuantity <= Quantity && Quantity <= MaximumQuantity)
                        {
                            QuantityIntervals.Add(new MrpQuantityData(Quantity, Quantity / unitOfMeasure.BaseQuantity));
                        }
                        else if (Quantity < MinimumQuantity)
                        {
                            QuantityIntervals.Add(new MrpQuantityData(MinimumQuantity, MinimumQuantity / unitOfMeasure.BaseQuantity));
                        }
                        else if (Quantity > MaximumQuantity)
                        {
                            //Ax > y
                            int quantity = (int)(Quantity / MaximumQuantity);
                            // Example: minimum 4, maximum 10 and Quantity 23 give 10, 10, then the
                            // quantityMod of 3 is below the minimum and is raised to 4, for 24 in
                            // total. A remainder of 6 would stay 6.
                            double quantityMod = Quantity % MaximumQuantity;
                            //Ax = y
                            for (int i = 1; i <= quantity; i++)
                            {
                                QuantityIntervals.Add(new MrpQuantityData(MaximumQuantity, MaximumQuantity / unitOfMeasure.BaseQuantity));
                            }
                            //Ax < y
                            if (quantityMod > 0)
                            {
                                // For positive amounts quantityMod is less than MaximumQuantity,
                                // so only the lower bound decides here.
                                if (MinimumQuantity <= quantityMod && quantityMod <= MaximumQuantity)
                                {
                                    QuantityIntervals.Add(new MrpQuantityData(quantityMod, quantityMod / unitOfMeasure.BaseQuantity));
                                }
                                else if (quantityMod < MinimumQuantity)
                                {
                                    QuantityIntervals.Add(new MrpQuantityData(MinimumQuantity, MinimumQuantity / unitOfMeasure.BaseQuantity));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Same cases as above but without conversion: both values of each interval are
                // equal, since no purchasing unit factor is available.
                if (MinimumQuantity == 0 && MaximumQuantity == 0)
                {
                    QuantityIntervals.Add(new MrpQuantityData(Quantity, Quantity));
                }
                else if (MinimumQuantity == 0 && MaximumQuantity > 0)
                {
                    //Ax > y
                    int quantity = (int)(Quantity / MaximumQuantity);
                    double quantityMod = Quantity % MaximumQuantity;
                    //Ax = y
                    for (int i = 1; i <= quantity; i++)
                    {
                        QuantityIntervals.Add(new MrpQuantityData(MaximumQuantity, MaximumQuantity));
                    }
                    //Ax < y
                    if (quantityMod > 0)
                    {
                        QuantityIntervals.Add(new MrpQuantityData(quantityMod, quantityMod));
                    }
                }
                else if (MinimumQuantity > 0 && MaximumQuantity == 0)
                {
                    if (Quantity <= MinimumQuantity)
                    {
                        QuantityIntervals.Add(new MrpQuantityData(MinimumQuantity, MinimumQuantity));
                    }
                    else
                    {
                        QuantityIntervals.Add(new MrpQuantityData(Quantity, Quantity));
                    }
                }
                else if (MinimumQuantity > 0 && MaximumQuantity > 0)
                {
                    if (MinimumQuantity == MaximumQuantity)
                    {
                        //Ax > y
                        int quantity = (int)(Quantity / MaximumQuantity);
                        double quantityMod = Quantity % MaximumQuantity;
                        //Ax = y
                        for (int i = 1; i <= quantity; i++)
                        {
                            QuantityIntervals.Add(new MrpQuantityData(MaximumQuantity, MaximumQuantity));
                        }
                        //Ax < y
                        if (quantityMod > 0)
                        {
                            QuantityIntervals.Add(new MrpQuantityData(MaximumQuantity, MaximumQuantity));
                        }
                    }
                    else
                    {
                        if (MinimumQuantity <= Quantity && Quantity <= MaximumQuantity)
                        {
                            QuantityIntervals.Add(new MrpQuantityData(Quantity, Quantity));
                        }
                        else if (Quantity < MinimumQuantity)
                        {
                            QuantityIntervals.Add(new MrpQuantityData(MinimumQuantity, MinimumQuantity));
                        }
                        else if (Quantity > MaximumQuantity)
                        {
                            //Ax > y
                            int quantity = (int)(Quantity / MaximumQuantity);
                            double quantityMod = Quantity % MaximumQuantity;
                            //Ax = y
                            for (int i = 1; i <= quantity; i++)
                            {
                                QuantityIntervals.Add(new MrpQuantityData(MaximumQuantity, MaximumQuantity));
                            }
                            //Ax < y
                            if (quantityMod > 0)
                            {
                                if (MinimumQuantity <= quantityMod && quantityMod <= MaximumQuantity)
                                {
                                    QuantityIntervals.Add(new MrpQuantityData(quantityMod, quantityMod));
                                }
                                else if (quantityMod < MinimumQuantity)
                                {
                                    QuantityIntervals.Add(new MrpQuantityData(MinimumQuantity, MinimumQuantity));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes on each call and returns the QuantityIntervals list itself, not a copy, so a
        /// later call clears and refills a list the caller may still hold. Changes to Quantity
        /// between calls are picked up, but the limits are not reread.
        /// </summary>
        public List<MrpQuantityData> GetQuantityIntervals()
        {
            Calculate();
            return QuantityIntervals;
        }
    }
}
