/*
 * Turns one row of MRP results, given as raw strings keyed by MrpColumn, into a typed object, and
 * also serves as a plain property bag when built empty. The parsing constructor walks the
 * dictionary once. For each column it recognises, it converts the text to an int, bool, double or
 * DateTime, or to one of the code-backed types such as OrderType; other columns are ignored. Two
 * flags choose the formats: parseDateTime chooses compact yyyyMMdd dates over culture-dependent
 * parsing, and sapFormat chooses DoubleConverter over XmlConvert for decimals. Price columns may
 * carry currency text, which two private helpers split into a number and a currency code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.Core.UI.Tools.Converters;

namespace CylaLia.ProcessForce.Tools.MRP
{
    /// <summary>
    /// Mutable holder for one MRP row. A property whose column is absent or blank keeps its default
    /// of 0, null, false or DateTime.MinValue, so a missing value and a real zero look the same to
    /// consumers.
    /// </summary>
    internal class MrpRow
    {
        #region Custom Props

        public int RowNo { get; set; }

        public bool Create { get; set; }

        /// <summary>
        /// Set from a single-letter code through OrderType's explicit string conversion. During
        /// parsing it is also read by the two minimum order quantity branches.
        /// </summary>
        public OrderType OrderType { get; set; }

        public string ItemCode { get; set; }

        public string ItemName { get; set; }

        public double Quantity { get; set; }

        public double BaseUnitOfMeasureQuantity { get; set; }

        public string UnitOfMeasure { get; set; }

        /// <summary>
        /// Stays DateTime.MinValue when its column is missing, or when parseDateTime is on and the
        /// text is blank or "00000000". The same holds for DueDate, OriginalDueDate and
        /// FirstRequestDate.
        /// </summary>
        public DateTime ReleaseDate { get; set; }

        public DateTime DueDate { get; set; }

        /// <summary>
        /// DueTime and InternalLeadTime keep the raw column text and are never parsed.
        /// </summary>
        public string DueTime { get; set; }

        public string InternalLeadTime { get; set; }

        public DateTime OriginalDueDate { get; set; }

        public string BusinessPartnerCode { get; set; }

        public string BusinessPartnerName { get; set; }

        /// <summary>
        /// Holds only the numeric part of the UnitPrice column; any currency text in that column
        /// goes to CurrencyCode.
        /// </summary>
        public double UnitPrice { get; set; }

        public double DiscountInPercentage { get; set; }

        public double PriceAfterDiscount { get; set; }

        public string TargetWarehouseCode { get; set; }

        public string ItemGroupCode { get; set; }

        public string ManufacturerCode { get; set; }

        public string ItemBarcode { get; set; }

        public double Total { get; set; }

        public Origin Origin { get; set; }

        public double InventoryUnitOfMeasureQuantity { get; set; }

        public double ItemsPerUnit { get; set; }

        public string ExceptionDetails { get; set; }

        public int DocumentEntry { get; set; }

        public string BusinessPlace { get; set; }

        public string BusinessPlaceName { get; set; }

        public double GrossPrice { get; set; }

        /// <summary>
        /// Forced to 0 for inventory transfer requests, but only when OrderType is already known at
        /// the point this column is parsed. MrpMinimumOrderQuantity follows the same rule.
        /// </summary>
        public double ItemMinimumOrderQuantity { get; set; }

        public double ItemOrderMultiple { get; set; }

        public double ItemLeadTime { get; set; }

        public string SourceWarehouseCode { get; set; }

        public DateTime FirstRequestDate { get; set; }

        public string UnitOfMeasureCode { get; set; }

        public int UnitOfMeasureEntry { get; set; }

        public int BlanketAgreementAbsoluteId { get; set; }

        public int OutlineAgreementRowNo { get; set; }

        public bool IgnoreAgreementPrice { get; set; }

        public int BlanketAgreementNo { get; set; }

        public ProcurementMethod ItemProcurementMethod { get; set; }

        public double ItemOrderInterval { get; set; }

        public int ItemToleranceDays { get; set; }

        public ComponentWarehouse ItemComponentWarehouse { get; set; }

        public ProcurementMethod MrpProcurementMethod { get; set; }

        public double MrpOrderInterval { get; set; }

        public double MrpOrderMultiple { get; set; }

        public double MrpMinimumOrderQuantity { get; set; }

        public double MrpLeadTime { get; set; }

        public int MrpToleranceDays { get; set; }

        public ComponentWarehouse MrpComponentWarehouse { get; set; }

        public string RevisionCode { get; set; }

        public string RevisionName { get; set; }

        public int OrderRecommendationNo { get; set; }

        public string UsedVendorCode { get; set; }

        public string UnitPriceWithCurrency { get; set; }

        public string PriceAfterDiscountWithCurrency { get; set; }

        /// <summary>
        /// Filled either by the CurrencyCode column or by the currency text after a UnitPrice
        /// value; it stays null if neither supplies text.
        /// </summary>
        public string CurrencyCode { get; set; }

        public string DefaultUnitOfMeasureGroupCode { get; set; }

        public string DefaultUnitOfMeasureCode { get; set; }

        public string RecommendationId { get; set; }

        public double NewMrpQuantity { get; set; }

        public string Classification { get; set; }

        /// <summary>
        /// Extra values keyed by name. The parsing constructors never put column data into it, so
        /// it is either an empty dictionary or the dictionary the caller passed in.
        /// </summary>
        public Dictionary<string, object> UserFields { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Empty row for callers that set the properties themselves. UserFields starts as an empty
        /// dictionary, so callers can add to it without a null check.
        /// </summary>
        public MrpRow()
        {
            UserFields = new Dictionary<string, object>(1);
        }

        /// <summary>
        /// Parses data exactly like the three-argument constructor, passing parseQuantities on as
        /// its sapFormat flag. It then replaces the freshly created UserFields with the caller's
        /// dictionary, which is held by reference, not copied.
        /// </summary>
        public MrpRow(Dictionary<MrpColumn, string> data, Dictionary<string, object> userFields, bool parseDateTime, bool parseQuantities) : 
            this(data, parseDateTime, parseQuantities)
        {
           this.UserFields = userFields;
        }

        /// <summary>
        /// Makes one pass over data.Keys, with one branch per column. The result depends on the
        /// dictionary's enumeration order wherever two columns write the same property (UnitPrice
        /// and CurrencyCode) or one branch reads another (OrderType in the minimum quantity
        /// branches). A failed conversion throws out of the constructor, so no partly built row
        /// reaches the caller.
        /// </summary>
        public MrpRow(Dictionary<MrpColumn, string> data, bool parseDateTime, bool sapFormat)
        {
            UserFields = new Dictionary<string, object>(1);
            foreach (var col in data.Keys)
            {
                if (col == MrpColumn.RowNo)
                {
                    // All integer columns follow this rule: null or empty gives 0, and anything
                    // else goes through Convert.ToInt32. That call throws FormatException for text
                    // such as "1.0" or "abc", and OverflowException for values outside the Int32
                    // range.
                    RowNo = string.IsNullOrEmpty(data[col]) ? 0 : Convert.ToInt32(data[col]);
                }
                else if (col == MrpColumn.Create)
                {
                    // Only the exact string "Y" gives true; "N", "y", empty and null all give
                    // false.
                    Create = (data[col] == "Y" ? 1 : 0) == 1;
                }
                else if (col == MrpColumn.OrderType)
                {
                    // Resolved through OrderType's explicit string operator, so the text must be
                    // one of its one-letter codes. An unknown or empty code throws
                    // InvalidCastException.
                    OrderType = (OrderType)data[col];
                }
                else if (col == MrpColumn.ItemCode)
                {
                    ItemCode = data[col];
                }
                else if (col == MrpColumn.ItemName)
                {
                    ItemName = data[col];
                }
                else if (col == MrpColumn.Quantity)
                {
                    Quantity = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.BaseUnitOfMeasureQuantity)
                {
                    BaseUnitOfMeasureQuantity = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.UnitOfMeasure)
                {
                    UnitOfMeasure = data[col];
                }
                else if (col == MrpColumn.ReleaseDate)
                {
                    // With parseDateTime the text must be an eight-digit year-month-day value.
                    // Blank text or "00000000" skips the assignment and leaves DateTime.MinValue.
                    if (parseDateTime)
                    {
                        if (!string.IsNullOrEmpty(data[col]) && data[col] != "00000000")
                        {
                            ReleaseDate = DateTime.ParseExact(data[col], "yyyyMMdd", CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        // Without parseDateTime the text is parsed using the current culture, with
                        // no blank check first. An empty string therefore throws FormatException,
                        // while null gives DateTime.MinValue.
                        ReleaseDate = Convert.ToDateTime(data[col]);
                    }
                }
                else if (col == MrpColumn.DueDate)
                {
                    // Same two-mode date rule as ReleaseDate.
                    if (parseDateTime)
                    {
                        if (!string.IsNullOrEmpty(data[col]) && data[col] != "00000000")
                        {
                            DueDate = DateTime.ParseExact(data[col], "yyyyMMdd", CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        DueDate = Convert.ToDateTime(data[col]);
                    }
                        
                }
                else if (col == MrpColumn.DueTime)
                {
                    DueTime = data[col];
                }
                else if (col == MrpColumn.InternalLeadTime)
                {
                    InternalLeadTime = data[col];
                }
                else if (col == MrpColumn.OriginalDueDate)
                {
                    if (parseDateTime)
                    {
                        if (!string.IsNullOrEmpty(data[col]) && data[col] != "00000000")
                        {
                            OriginalDueDate = DateTime.ParseExact(data[col], "yyyyMMdd", CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        OriginalDueDate = Convert.ToDateTime(data[col]);
                    }
                }
                else if (col == MrpColumn.BusinessPartnerCode)
                {
                    BusinessPartnerCode = data[col];
                }
                else if (col == MrpColumn.BusinessPartnerName)
                {
                    BusinessPartnerName = data[col];
                }
                else if (col == MrpColumn.UnitPrice)
                {
                    // The price text may include a currency. For example, "12.50 EUR" is reduced
                    // to "12.50" by ExtractPricePart before the number is parsed, and "EUR" is
                    // picked up on the next line.
                    UnitPrice = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(this.ExtractPricePart(data[col])) : System.Xml.XmlConvert.ToDouble(this.ExtractPricePart(data[col]));
                    // CurrencyCode is overwritten only when the price carried non-empty currency
                    // text. Because the CurrencyCode column also assigns it, whichever of the two
                    // columns is enumerated last wins.
                    var currency = this.ExtractCurrencyCode(data[col]);
                    if (!string.IsNullOrEmpty(currency))
                    {
                        CurrencyCode = currency;
                    }
                }
                else if (col == MrpColumn.DiscountInPercentage)
                {
                    DiscountInPercentage = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.PriceAfterDiscount)
                { 
                    // Same stripping as UnitPrice, but any currency text in this column is
                    // discarded.
                    PriceAfterDiscount = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(this.ExtractPricePart(data[col])) : System.Xml.XmlConvert.ToDouble(this.ExtractPricePart(data[col]));
                }
                else if (col == MrpColumn.TargetWarehouseCode)
                {
                    TargetWarehouseCode = data[col];
                }
                else if (col == MrpColumn.ItemGroupCode)
                {
                    ItemGroupCode = data[col];
                }
                else if (col == MrpColumn.ManufacturerCode)
                {
                    ManufacturerCode = data[col];
                }
                else if (col == MrpColumn.ItemBarcode)
                {
                    ItemBarcode = data[col];
                }
                else if (col == MrpColumn.Total)
                {
                    // Unlike the other price columns, Total ignores sapFormat and always uses
                    // DoubleConverter after the currency text is stripped.
                    Total = string.IsNullOrEmpty(data[col]) ? 0 : DoubleConverter.Converter.ConvertFromXML(this.ExtractPricePart(data[col]));
                }
                else if (col == MrpColumn.Origin)
                {
                    this.Origin = (Origin)data[col];
                }
                else if (col == MrpColumn.InventoryUnitOfMeasureQuantity)
                {
                    InventoryUnitOfMeasureQuantity = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.ItemsPerUnit)
                {
                    ItemsPerUnit = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) :System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.ExceptionDetails)
                {
                    ExceptionDetails = data[col];
                }
                else if (col == MrpColumn.DocumentEntry)
                {
                    DocumentEntry = string.IsNullOrEmpty(data[col]) ? 0 : Convert.ToInt32(data[col]);
                }
                else if (col == MrpColumn.BusinessPlace)
                {
                    BusinessPlace = data[col];
                }
                else if (col == MrpColumn.BusinessPlaceName)
                {
                    BusinessPlaceName = data[col];
                }
                else if (col == MrpColumn.GrossPrice)
                {
                    // Parsed like UnitPrice, but without capturing the currency.
                    GrossPrice = string.IsNullOrEmpty(data[col]) ? 0 :sapFormat  ?  DoubleConverter.Converter.ConvertFromXML(this.ExtractPricePart(data[col])) : System.Xml.XmlConvert.ToDouble(this.ExtractPricePart(data[col]));
                }
                else if (col == MrpColumn.ItemMinimumOrderQuantity)
                {
                    // The check reads OrderType as already assigned in this loop, so it takes
                    // effect only if the OrderType column was enumerated first. Otherwise
                    // OrderType is still null and the value is parsed normally. The == is a
                    // reference comparison, which works because each OrderType is a shared
                    // singleton.
                    if (this.OrderType == OrderType.InventoryTransferRequest)
                    {
                        ItemMinimumOrderQuantity = 0;
                    }
                    else
                    {
                        ItemMinimumOrderQuantity = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                    }
                }
                else if (col == MrpColumn.ItemOrderMultiple)
                {
                    ItemOrderMultiple = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.ItemLeadTime)
                {
                    ItemLeadTime = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.SourceWarehouseCode)
                {
                    SourceWarehouseCode = data[col];
                }
                else if (col == MrpColumn.FirstRequestDate)
                {
                    // Same two-mode date rule as ReleaseDate.
                    if (parseDateTime)
                    {
                        if (!string.IsNullOrEmpty(data[col]) && data[col] != "00000000")
                        {
                            FirstRequestDate = DateTime.ParseExact(data[col], "yyyyMMdd", CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        FirstRequestDate = Convert.ToDateTime(data[col]);
                    }
                }
                else if (col == MrpColumn.UnitOfMeasureCode)
                {
                    UnitOfMeasureCode = data[col];
                }
                else if (col == MrpColumn.UnitOfMeasureEntry)
                {
                    UnitOfMeasureEntry = string.IsNullOrEmpty(data[col]) ? 0 : Convert.ToInt32(data[col]);
                }
                else if (col == MrpColumn.BlanketAgreementAbsoluteId)
                {
                    BlanketAgreementAbsoluteId = string.IsNullOrEmpty(data[col]) ? 0 : Convert.ToInt32(data[col]);
                }
                else if (col == MrpColumn.OutlineAgreementRowNo)
                {
                    OutlineAgreementRowNo = string.IsNullOrEmpty(data[col]) ? 0 : Convert.ToInt32(data[col]);
                }
                else if (col == MrpColumn.IgnoreAgreementPrice)
                {
                    // Same rule as Create: only "Y" gives true.
                    IgnoreAgreementPrice = (data[col] == "Y" ? 1 : 0) == 1;
                }
                else if (col == MrpColumn.BlanketAgreementNo)
                {
                    BlanketAgreementNo = string.IsNullOrEmpty(data[col]) ? 0 : Convert.ToInt32(data[col]);
                }
                else if (col == MrpColumn.ItemProcurementMethod)
                {
                    // Like Origin and the component warehouse columns, this is converted by an
                    // explicit string conversion on its target type rather than parsed here.
                    ItemProcurementMethod = (ProcurementMethod)data[col];
                }
                else if (col == MrpColumn.ItemOrderInterval)
                {
                    ItemOrderInterval = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.ItemToleranceDays)
                {
                    ItemToleranceDays = string.IsNullOrEmpty(data[col]) ? 0 : Convert.ToInt32(data[col]);
                }
                else if (col == MrpColumn.ItemComponentWarehouse)
                {
                    ItemComponentWarehouse = (ComponentWarehouse)data[col];
                }
                else if (col == MrpColumn.MrpProcurementMethod)
                {
                    MrpProcurementMethod = (ProcurementMethod)data[col];
                }
                else if (col == MrpColumn.MrpOrderInterval)
                {
                    MrpOrderInterval = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.MrpOrderMultiple)
                {
                    MrpOrderMultiple = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.MrpMinimumOrderQuantity)
                {
                    // Same transfer-request rule, and the same dependence on OrderType being
                    // parsed first, as ItemMinimumOrderQuantity.
                    if (this.OrderType == OrderType.InventoryTransferRequest)
                    {
                        MrpMinimumOrderQuantity = 0;
                    }
                    else
                    {
                        MrpMinimumOrderQuantity = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                    }
                }
                else if (col == MrpColumn.MrpLeadTime)
                {
                    MrpLeadTime = string.IsNullOrEmpty(data[col]) ? 0 :sapFormat  ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.MrpToleranceDays)
                {
                    MrpToleranceDays = string.IsNullOrEmpty(data[col]) ? 0 : Convert.ToInt32(data[col]);
                }
                else if (col == MrpColumn.MrpComponentWarehouse)
                {
                    MrpComponentWarehouse = (ComponentWarehouse)data[col];
                }
                else if (col == MrpColumn.RevisionCode)
                {
                    RevisionCode = data[col];
                }
                else if (col == MrpColumn.RevisionName)
                {
                    RevisionName = data[col];
                }
                else if (col == MrpColumn.OrderRecommendationNo)
                {
                    OrderRecommendationNo = string.IsNullOrEmpty(data[col]) ? 0 : Convert.ToInt32(data[col]);
                }
                else if (col == MrpColumn.UsedVendorCode)
                {
                    UsedVendorCode = data[col];
                }
                else if (col == MrpColumn.UnitPriceWithCurrency)
                {
                    // Stored as unparsed text, currency included, and never converted to a number.
                    UnitPriceWithCurrency = data[col];
                }
                else if (col == MrpColumn.PriceAfterDiscountWithCurrency)
                {
                    PriceAfterDiscountWithCurrency = data[col];
                }
                else if (col == MrpColumn.CurrencyCode)
                {
                    CurrencyCode = data[col];
                }
                else if (col == MrpColumn.DefaultUnitOfMeasureGroupCode)
                {
                    DefaultUnitOfMeasureGroupCode = data[col];
                }
                else if (col == MrpColumn.DefaultUnitOfMeasureCode)
                {
                    DefaultUnitOfMeasureCode = data[col];
                }
                else if (col == MrpColumn.RecommendationId)
                {
                    RecommendationId = data[col];
                }
                else if (col == MrpColumn.NewMrpQuantity)
                {
                    NewMrpQuantity = string.IsNullOrEmpty(data[col]) ? 0 : sapFormat ?  DoubleConverter.Converter.ConvertFromXML(data[col]) : System.Xml.XmlConvert.ToDouble(data[col]);
                }
                else if (col == MrpColumn.Classification)
                {
                    Classification = data[col];
                }
            }
        }
        
        /// <summary>
        /// Keeps only digits, '.' and ','. For example, "12,50 EUR" becomes "12,50"; letters,
        /// spaces and signs are all removed, and the remaining separators are left for the number
        /// parser to interpret. A null value makes Regex.Replace throw ArgumentNullException.
        /// </summary>
        private string ExtractPricePart(string value)
        {
            return System.Text.RegularExpressions.Regex.Replace(value, "[^0-9.,]", "");
        }

        /// <summary>
        /// Returns what remains of the value after removing the price part and every space: "12.50
        /// EUR" and "EUR12.50" both give "EUR". Text with no digits, dots or commas returns "", so
        /// a bare word is never taken as a currency.
        /// </summary>
        private string ExtractCurrencyCode(string value)
        {
            var currencyCode = "";
            var pricePart = this.ExtractPricePart(value);
            if (string.IsNullOrEmpty(pricePart))
            {
                return currencyCode;
            }

            return value.Replace(pricePart, "").Replace(" ", "");
        }
        #endregion
    }
}
