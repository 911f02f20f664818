/*
 * Turns one order recommendation grid row into the values a created document takes, and decides
 * which rows can go into the same document or the same line. The constructor copies the row field
 * by field. It maps the MRP order type to this namespace's OrderType and replaces missing user
 * fields with an empty dictionary. Every Equals method builds on SameDocument, which requires the
 * same tick and order type and, when asked, the same vendor and business place. The per-line
 * checks add item, warehouse, date, price and unit fields, so matching rows can be summed into one
 * line.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.Tools.MRP;

namespace CylaLia.ProcessForce.Tools.Validators
{
    /// <summary>
    /// One row of the order recommendation grid (OrdRecDT): whether a document is to be created
    /// from it, of which type, and what the document takes from it (the validator's callers read
    /// the row's columns through these names).
    /// </summary>
    internal class OrderData
    {
        /// <summary>
        /// Rows with a different tick never match, because SameDocument compares this value first.
        /// </summary>
        public bool Create { get; set; }
        public OrderType OrderType { get; set; }
        public int RowNo { get; set; }
        public int DocumentNo { get; set; }
        public string RecommendationId { get; set; }
        public string ItemCode { get; set; }
        public string RevisionCode { get; set; }
        public string RevisionName { get; set; }
        public double Quantity { get; set; }
        public DateTime ReleaseDate { get; set; }
        public DateTime DueDate { get; set; }
        public string DueTime { get; set; }
        public string InternalLeadTime { get; set; }
        public DateTime OriginalDueDate { get; set; }
        public string VendorCode { get; set; }
        public string WarehouseCode { get; set; }
        public string FromWarehouseCode { get; set; }
        public string BusinessPlaceId { get; set; }
        public double PriceUnit { get; set; }
        public double Discount { get; set; }
        public string CurrencyCode { get; set; }
        public string BlanketAgreementId { get; set; }
        public int UnitOfMeasureEntry { get; set; }
        public string UnitOfMeasureName { get; set; }
        public double ItemsPerUnit { get; set; }
        public string DefaultUnitOfMeasureGroupCode { get; set; }
        public string Classification { get; set; }
        public Dictionary<string, object> UserDataFields { get; set; }

        /// <summary>
        /// The grid row's values: the vendor is the row's partner (column 12), the warehouses its
        /// target and source warehouses, the blanket agreement its agreement number (as the row's
        /// link reads it), the document number the client's recommendation it came from.
        /// </summary>
        public OrderData(MrpRow row)
        {
            Create = row.Create;
            // Only four MRP types map by name. Any other value becomes PurchaseOrder.
            OrderType = ToOrderType(row.OrderType);
            RowNo = row.RowNo;
            DocumentNo = row.OrderRecommendationNo;
            RecommendationId = row.RecommendationId;
            ItemCode = row.ItemCode;
            RevisionCode = row.RevisionCode;
            RevisionName = row.RevisionName;
            Quantity = row.Quantity;
            ReleaseDate = row.ReleaseDate;
            DueDate = row.DueDate;
            DueTime = row.DueTime;
            InternalLeadTime = row.InternalLeadTime;
            OriginalDueDate = row.OriginalDueDate;
            VendorCode = row.BusinessPartnerCode;
            WarehouseCode = row.TargetWarehouseCode;
            FromWarehouseCode = row.SourceWarehouseCode;
            BusinessPlaceId = row.BusinessPlace;
            PriceUnit = row.UnitPrice;
            Discount = row.DiscountInPercentage;
            CurrencyCode = row.CurrencyCode;
            // Kept as the number's text, so EqualsForPurchaseOrder compares agreements by string
            // equality.
            BlanketAgreementId = row.BlanketAgreementNo.ToString();
            UnitOfMeasureEntry = row.UnitOfMeasureEntry;
            UnitOfMeasureName = row.UnitOfMeasure;
            ItemsPerUnit = row.ItemsPerUnit;
            DefaultUnitOfMeasureGroupCode = row.DefaultUnitOfMeasureGroupCode;
            Classification = row.Classification;
            // A row without user fields gets an empty dictionary, so callers can read
            // UserDataFields without a null check.
            UserDataFields = row.UserFields ?? new Dictionary<string, object>(1);
        }

        private static OrderType ToOrderType(MRP.OrderType type)
        {
            if (type == MRP.OrderType.ManufacturingOrder) return OrderType.ManufacturingOrder;
            if (type == MRP.OrderType.InventoryTransferRequest) return OrderType.InventoryTransferRequest;
            if (type == MRP.OrderType.PurchaseRequest) return OrderType.PurchaseRequest;
            if (type == MRP.OrderType.PurchaseQuotation) return OrderType.PurchaseQuotation;
            return OrderType.PurchaseOrder;
        }

        public string GetRevisionName()
        {
            return RevisionName;
        }

        // Consolidation: rows of one document share its type, tick and header (vendor, and business
        // place where several are used); rows summed into one line share that line's values too.

        private bool SameDocument(OrderData other, bool vendor, bool businessPlace)
        {
            // Strings compare ordinally and case-sensitively, and two null codes count as equal.
            // Example: two ticked rows of one type, both with vendor V1, at business places 1 and
            // 2 share a document when businessPlace is false, but not when it is true.
            return other.Create == Create && other.OrderType == OrderType
                && (!vendor || other.VendorCode == VendorCode)
                && (!businessPlace || other.BusinessPlaceId == BusinessPlaceId);
        }

        /// <summary>
        /// Checks vendor and business place as well as tick and type.
        /// </summary>
        public bool EqualsForPurchasingWithBusinessPlaceID(OrderData other) => SameDocument(other, true, true);

        public bool EqualsForPurchasingWithoutBusinessPlaceID(OrderData other) => SameDocument(other, true, false);

        /// <summary>
        /// Compares the business place but not the vendor, so rows of different vendors at the same
        /// place still match.
        /// </summary>
        public bool EqualsForPurchaseWithBusinessPlaceID(OrderData other) => SameDocument(other, false, true);

        /// <summary>
        /// Runs the same test as EqualsForPurchasingWithBusinessPlaceID.
        /// </summary>
        public bool EqualsForQuotationWithBusinessPlace(OrderData other) => SameDocument(other, true, true);

        public bool EqualsForQuotationWithoutBusinessPlace(OrderData other) => SameDocument(other, true, false);

        public bool EqualsForPurchaseOrder(OrderData other)
        {
            // Doubles compare exactly, so unit prices 10.0 and 10.0000001 give two lines. DueDate
            // compares the full DateTime, including its time part.
            return SameDocument(other, true, true) && other.ItemCode == ItemCode && other.RevisionCode == RevisionCode
                && other.WarehouseCode == WarehouseCode && other.DueDate == DueDate && other.PriceUnit == PriceUnit
                && other.Discount == Discount && other.CurrencyCode == CurrencyCode
                && other.UnitOfMeasureEntry == UnitOfMeasureEntry && other.BlanketAgreementId == BlanketAgreementId;
        }

        public bool EqualsForManufacturingOrder(OrderData other)
        {
            // Vendor and business place are ignored. DueTime is compared as text, so "08:00" and
            // "8:00" keep rows apart.
            return SameDocument(other, false, false) && other.ItemCode == ItemCode && other.RevisionCode == RevisionCode
                && other.WarehouseCode == WarehouseCode && other.DueDate == DueDate && other.DueTime == DueTime;
        }

        public bool EqualsForInventoryTransferRequest(OrderData other)
        {
            // Only the source and target warehouses are compared, so rows of different items
            // moving between the same warehouses match here.
            return SameDocument(other, false, false) && other.FromWarehouseCode == FromWarehouseCode
                && other.WarehouseCode == WarehouseCode;
        }
    }
}
