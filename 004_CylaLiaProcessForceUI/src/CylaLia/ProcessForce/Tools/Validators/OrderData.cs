using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.Tools.MRP;

namespace CylaLia.ProcessForce.Tools.Validators
{
    /// <summary>
    /// One row of the order recommendation grid (OrdRecDT) as the validator creates documents from
    /// it: read from the grid's row, the grid's vendor column "12" is the vendor, its target and
    /// source warehouse columns the warehouses, "DocNoCol" the recommendation document number.
    /// </summary>
    internal class OrderData
    {
        private static readonly Dictionary<string, OrderType> OrderTypes = new Dictionary<string, OrderType>
        {
            { "P", OrderType.PurchaseOrder }, { "W", OrderType.ManufacturingOrder }, { "T", OrderType.InventoryTransferRequest },
            { "Q", OrderType.PurchaseQuotation }, { "R", OrderType.PurchaseRequest }
        };

        public OrderData(MrpRow row)
        {
            RowNo = row.RowNo;
            Create = row.Create;
            OrderType = OrderTypes[row.OrderType.ToString()];
            ItemCode = row.ItemCode;
            RevisionCode = row.RevisionCode;
            Quantity = row.Quantity;
            ReleaseDate = row.ReleaseDate;
            DueDate = row.DueDate;
            DueTime = row.DueTime;
            InternalLeadTime = row.InternalLeadTime;
            OriginalDueDate = row.OriginalDueDate;
            VendorCode = row.BusinessPartnerCode;
            PriceUnit = row.UnitPrice;
            Discount = row.DiscountInPercentage;
            CurrencyCode = row.CurrencyCode;
            WarehouseCode = row.TargetWarehouseCode;
            FromWarehouseCode = row.SourceWarehouseCode;
            BusinessPlaceId = row.BusinessPlace;
            BlanketAgreementId = row.BlanketAgreementNo.ToString();
            UnitOfMeasureEntry = row.UnitOfMeasureEntry;
            UnitOfMeasureName = row.UnitOfMeasure;
            ItemsPerUnit = row.ItemsPerUnit;
            DefaultUnitOfMeasureGroupCode = row.DefaultUnitOfMeasureGroupCode;
            DocumentNo = row.OrderRecommendationNo;
            RecommendationId = row.RecommendationId;
            Classification = row.Classification;
            UserDataFields = row.UserFields ?? new Dictionary<string, object>();
        }

        public int RowNo { get; set; }
        public bool Create { get; set; }
        public OrderType OrderType { get; set; }
        public string ItemCode { get; set; }
        public string RevisionCode { get; set; }
        public double Quantity { get; set; }
        public DateTime ReleaseDate { get; set; }
        public DateTime DueDate { get; set; }
        public string DueTime { get; set; }
        public string InternalLeadTime { get; set; }
        public DateTime OriginalDueDate { get; set; }
        public string VendorCode { get; set; }
        public double PriceUnit { get; set; }
        public double Discount { get; set; }
        public string CurrencyCode { get; set; }
        public string WarehouseCode { get; set; }
        public string FromWarehouseCode { get; set; }
        public string BusinessPlaceId { get; set; }
        /// <summary>The blanket agreement's number (its AbsID is looked up by it); "0" for none.</summary>
        public string BlanketAgreementId { get; set; }
        public int UnitOfMeasureEntry { get; set; }
        public string UnitOfMeasureName { get; set; }
        public double ItemsPerUnit { get; set; }
        public string DefaultUnitOfMeasureGroupCode { get; set; }
        public int DocumentNo { get; set; }
        public string RecommendationId { get; set; }
        public string Classification { get; set; }
        /// <summary>The grid's user field columns ("U_..."), written to the processed recommendation.</summary>
        public Dictionary<string, object> UserDataFields { get; set; }

        public string GetRevisionName() => API.Tools.ItemUtils.GetRevisionName(ItemCode, RevisionCode);
    }
}
