/*
 * Defines a closed set of column identifiers, each pairing a numeric id with a string key, created
 * once as static read-only instances when the type is first used. Every constructor call registers
 * its instance in a shared dictionary keyed by that string. The explicit string cast reads that
 * dictionary to turn a key back into the one matching instance. Since ToString returns the key, a
 * column can go to text and back, and keys that were never registered are rejected with an
 * exception rather than yielding a new instance.
 */
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.MRP
{
    /// <summary>
    /// The private constructor means instances come only from the static fields below, and since
    /// equality is not overridden, they compare by reference.
    /// </summary>
    internal class MrpColumn
    {
        /// <summary>
        /// Shared registry from key to instance. It must stay declared above the static instance
        /// fields: static initializers run in textual order, and each constructor writes into this
        /// dictionary, so moving it lower would leave it null during those calls and fail type
        /// initialization. The capacity of 1 is only a starting size; the dictionary grows as the
        /// columns are added.
        /// </summary>
        private static readonly Dictionary<string, MrpColumn> Instances
            = new Dictionary<string, MrpColumn>(1);

        /// <summary>
        /// Key used for registration, lookup and ToString; for most columns it is the numeric id
        /// written as text, e.g. 7 and "7".
        /// </summary>
        private readonly string Name;
        /// <summary>
        /// Numeric id given at construction; the registry and the cast are keyed on Name, not on
        /// this.
        /// </summary>
        private readonly int Value;

        public static readonly MrpColumn RowNo = new MrpColumn(0, "0");
        public static readonly MrpColumn Create = new MrpColumn(2, "2");
        public static readonly MrpColumn OrderType = new MrpColumn(8, "8");
        public static readonly MrpColumn ItemCode = new MrpColumn(7, "7");
        public static readonly MrpColumn ItemName = new MrpColumn(6, "6");
        public static readonly MrpColumn Quantity = new MrpColumn(5, "5");
        /// <summary>
        /// Some columns use a text key unrelated to their id, as here 9000009 with "BaseUomQty", so
        /// the key cannot be derived from the number.
        /// </summary>
        public static readonly MrpColumn BaseUnitOfMeasureQuantity = new MrpColumn(9000009, "BaseUomQty");
        public static readonly MrpColumn UnitOfMeasure = new MrpColumn(4, "4");
        public static readonly MrpColumn ReleaseDate = new MrpColumn(200000033, "200000033");
        public static readonly MrpColumn DueDate = new MrpColumn(3, "3");
        public static readonly MrpColumn BusinessPartnerCode = new MrpColumn(12, "12");
        public static readonly MrpColumn BusinessPartnerName = new MrpColumn(11, "11");
        public static readonly MrpColumn UnitPrice = new MrpColumn(10000023, "10000023");
        public static readonly MrpColumn DiscountInPercentage = new MrpColumn(10000025, "10000025");
        public static readonly MrpColumn PriceAfterDiscount = new MrpColumn(10, "10");
        public static readonly MrpColumn TargetWarehouseCode = new MrpColumn(9, "9");
        public static readonly MrpColumn ItemGroupCode = new MrpColumn(14, "14");
        public static readonly MrpColumn ManufacturerCode = new MrpColumn(13, "13");
        public static readonly MrpColumn ItemBarcode = new MrpColumn(15, "15");
        public static readonly MrpColumn Total = new MrpColumn(16, "16");
        public static readonly MrpColumn Origin = new MrpColumn(1, "1");
        public static readonly MrpColumn InventoryUnitOfMeasureQuantity = new MrpColumn(19, "19");
        public static readonly MrpColumn ItemsPerUnit = new MrpColumn(18, "18");
        public static readonly MrpColumn ExceptionDetails = new MrpColumn(20, "20");
        public static readonly MrpColumn DocumentEntry = new MrpColumn(21, "21");
        public static readonly MrpColumn BusinessPlace = new MrpColumn(2000, "2000");
        public static readonly MrpColumn BusinessPlaceName = new MrpColumn(9000008, "BsPlcName");
        public static readonly MrpColumn GrossPrice = new MrpColumn(2030002004, "2030002004");
        public static readonly MrpColumn ItemMinimumOrderQuantity = new MrpColumn(1250002006, "1250002006");
        public static readonly MrpColumn ItemOrderMultiple = new MrpColumn(1250002008, "1250002008");
        public static readonly MrpColumn ItemLeadTime = new MrpColumn(1250002010, "1250002010");
        public static readonly MrpColumn SourceWarehouseCode = new MrpColumn(1250002012, "1250002012");
        public static readonly MrpColumn FirstRequestDate = new MrpColumn(1320002014, "1320002014");
        public static readonly MrpColumn UnitOfMeasureCode = new MrpColumn(1470002016, "1470002016");
        public static readonly MrpColumn UnitOfMeasureEntry = new MrpColumn(1470002018, "1470002018");
        public static readonly MrpColumn BlanketAgreementAbsoluteId = new MrpColumn(1320002016, "1320002016");
        public static readonly MrpColumn OutlineAgreementRowNo = new MrpColumn(1320002018, "1320002018");
        public static readonly MrpColumn IgnoreAgreementPrice = new MrpColumn(1320002020, "1320002020");
        public static readonly MrpColumn BlanketAgreementNo = new MrpColumn(1980002022, "1980002022");
        public static readonly MrpColumn ItemProcurementMethod = new MrpColumn(234000038, "234000038");
        public static readonly MrpColumn ItemOrderInterval = new MrpColumn(234000039, "234000039");
        public static readonly MrpColumn ItemToleranceDays = new MrpColumn(234000040, "234000040");
        public static readonly MrpColumn ItemComponentWarehouse = new MrpColumn(234000041, "234000041");
        public static readonly MrpColumn MrpProcurementMethod = new MrpColumn(234000043, "234000043");
        public static readonly MrpColumn MrpOrderInterval = new MrpColumn(234000044, "234000044");
        public static readonly MrpColumn MrpOrderMultiple = new MrpColumn(234000045, "234000045");
        public static readonly MrpColumn MrpMinimumOrderQuantity = new MrpColumn(234000046, "234000046");
        public static readonly MrpColumn MrpLeadTime = new MrpColumn(234000047, "234000047");
        public static readonly MrpColumn MrpToleranceDays = new MrpColumn(234000048, "234000048");
        public static readonly MrpColumn MrpComponentWarehouse = new MrpColumn(234000049, "234000049");
        public static readonly MrpColumn RevisionCode = new MrpColumn(9000001, "RevCodeCol");
        public static readonly MrpColumn RevisionName = new MrpColumn(9000002, "RevNameCol");
        public static readonly MrpColumn OrderRecommendationNo = new MrpColumn(9000003, "DocNoCol");
        public static readonly MrpColumn UsedVendorCode = new MrpColumn(9000004, "CardCode");
        public static readonly MrpColumn UnitPriceWithCurrency = new MrpColumn(9000005, "UnitPrice");
        public static readonly MrpColumn PriceAfterDiscountWithCurrency = new MrpColumn(9000006, "AftDisCur");
        public static readonly MrpColumn CurrencyCode = new MrpColumn(9000007, "CurCode");
        public static readonly MrpColumn DefaultUnitOfMeasureGroupCode = new MrpColumn(9000010, "DefUnitGrp");
        public static readonly MrpColumn DefaultUnitOfMeasureCode = new MrpColumn(9000011, "DefUnitCod");
        public static readonly MrpColumn DueTime = new MrpColumn(9000012, "DueTime");
        public static readonly MrpColumn InternalLeadTime = new MrpColumn(9000013, "InLeadTime");
        public static readonly MrpColumn OriginalDueDate = new MrpColumn(9000014, "OrgDueDaT");
        public static readonly MrpColumn PriceMode = new MrpColumn(234000050, "234000050");
        public static readonly MrpColumn CalculatingDateForRoute = new MrpColumn(256000004, "256000004");
        public static readonly MrpColumn Unnamed1 = new MrpColumn(256000005, "256000005");
        public static readonly MrpColumn Unnamed2 = new MrpColumn(256000006, "256000006");
        public static readonly MrpColumn RecommendationId = new MrpColumn(9000015, "RecId");
        public static readonly MrpColumn NewMrpQuantity = new MrpColumn(9000016, "NewMrpQty");
        public static readonly MrpColumn Classification = new MrpColumn(9000017, "ClassCol");

        /// <summary>
        /// Stores both parts and registers this instance under its key; it runs once per static
        /// field, during type initialization.
        /// </summary>
        private MrpColumn(int value, string name)
        {
            Name = name;
            Value = value;

            // A repeated key does not throw: the later instance replaces the earlier one in the
            // registry, so casting that key returns the later field while the earlier field
            // remains a separate object.
            if (Instances.ContainsKey(name))
            {
                Instances[name] = this;
            }
            else
            {
                Instances.Add(name, this);
            }
        }

        /// <summary>
        /// Returns the key, which is the form the cast accepts, so casting col.ToString() back to
        /// MrpColumn yields col itself.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Looks the text up with the dictionary's default case-sensitive string comparison. For
        /// example, (MrpColumn)"7" returns the very object held by ItemCode, so == between them is
        /// true, while "bsplcname" or any unregistered text throws InvalidCastException. A null
        /// string makes TryGetValue throw ArgumentNullException instead.
        /// </summary>
        public static explicit operator MrpColumn(string value)
        {
            MrpColumn result;
            if (!Instances.TryGetValue(value, out result))
            {
                throw new InvalidCastException();
            }
            else
            {
                return result;
            }
        }
    }
}
