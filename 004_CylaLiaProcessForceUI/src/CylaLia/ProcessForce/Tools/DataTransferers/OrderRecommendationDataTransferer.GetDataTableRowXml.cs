/*
 * Builds the XML for one row of the order recommendation data table from an MRP row, appending one
 * cell per column in a fixed order between "<Row>" and "</Row>". Calculated inventory and
 * purchasing quantities, when they have values, take the place of the row's own quantities, and a
 * non-empty vendorCode takes the place of the row's business partner. The price cells come from a
 * chain of lookups chosen by order type: item costing for manufacturing orders, then blanket
 * agreement, system-determined, special, unit of measure and business partner prices. Along the
 * way the chain sets UnitPrice, CurrencyCode, DiscountInPercentage and PriceAfterDiscount on the
 * row, and later cells read them back. Class members VendorsNames, ItemsRevisions,
 * UseSapDeterminedPriceForPurchase and LocalCurrency steer the lookups.
 */
using System;
using System.Globalization;
using CylaLia.ProcessForce.API.Tools.Converters;
using CylaLia.ProcessForce.Tools.MRP;
using CylaLia.ProcessForce.API.Queries.MRP;
using System.Text;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal partial class OrderRecommendationDataTransferer
    {
        #region Private Methods

        /// <summary>
        /// Returns the whole row as one string. rowNo fills the RowNo cell. When
        /// inventoryCalculatedQuantity or purchasingCalculatedQuantity have values they replace the
        /// row's inventory and purchasing quantities in the quantity cells, and the inventory value
        /// also feeds the blanket agreement match and the Total cell. A non-empty vendorCode
        /// replaces row.BusinessPartnerCode in every business partner lookup below.
        /// </summary>
        private string GetDataTableRowXml(int rowNo, MrpRow row, double? inventoryCalculatedQuantity, double? purchasingCalculatedQuantity, string vendorCode)
        {
            // isDemand also counts purchase orders. It is only passed to
            // GetDefaultUnitOfMeasureCode, here and in the unit of measure cells near the end.
            var isManufacturingOrder = row.OrderType == OrderType.ManufacturingOrder;
            var isPurchaseOrder = row.OrderType == OrderType.PurchaseOrder;
            var isDemand = row.OrderType == OrderType.PurchaseRequest || row.OrderType == OrderType.PurchaseQuotation || row.OrderType == OrderType.PurchaseOrder;
            // Only the manufacturing order paths set and read totalCost. It is the costing price,
            // later discounted and multiplied into Total.
            double totalCost = 0;
            // Only the purchase order branch replaces this instance. Starting with a default one
            // keeps the variable assigned for the later reads of UseBlanketAgreementPrice and
            // Number, which also happen only for purchase orders.
            var blanketAgreementData = new BlanketAgreementData();
            // Cells appear in the row in the order they are appended, so moving an Append changes
            // the column order of the produced XML. The closing tag is added just before the
            // return.
            var xml = new StringBuilder("<Row>");
            xml.Append(this.GetDataTableCellXml(MrpColumn.RowNo, rowNo));
            xml.Append(this.GetDataTableCellXml(MrpColumn.OrderRecommendationNo, row.DocumentEntry));
            // Boolean flags are written as "Y" or "N", the same form used for IgnoreAgreementPrice
            // further down.
            xml.Append(this.GetDataTableCellXml(MrpColumn.Create, row.Create ? "Y" : "N"));
            xml.Append(this.GetDataTableCellXml(MrpColumn.OrderType, row.OrderType.ToString()));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemCode, row.ItemCode));
            // Angle brackets are stripped from the item name before it goes into the cell, so
            // "Bolt <M8>" becomes "Bolt M8".
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemName, row.ItemName.Replace("<", "").Replace(">", "")));
            // The group code is used three times: to choose how the purchasing quantity is scaled,
            // as its own cell, and to decide whether the unit of measure price lookup is tried.
            var defaultGroup = this.GetDefaultUnitOfMeasureGroupCode(row.ItemCode);
            // When the group code is the literal "-1", a calculated purchasing quantity is divided
            // by ItemsPerUnit. For example, 24 with ItemsPerUnit 12 gives 2. Otherwise it is
            // written unchanged. The row.Quantity fallback is never divided. The format prints up
            // to 32 decimals with no trailing zeros, so 2.50 becomes "2.5".
            if (defaultGroup == "-1")
            {
                xml.Append(this.GetDataTableCellXml(MrpColumn.Quantity, (purchasingCalculatedQuantity.HasValue ? purchasingCalculatedQuantity.Value / row.ItemsPerUnit : row.Quantity).ToString("0.################################", CultureInfo.InvariantCulture)));
                // The base quantity cell is the same in both branches: the calculated inventory
                // quantity, or the row's inventory quantity when none was passed.
                xml.Append(this.GetDataTableCellXml(MrpColumn.BaseUnitOfMeasureQuantity, (inventoryCalculatedQuantity.HasValue ? inventoryCalculatedQuantity.Value : row.InventoryUnitOfMeasureQuantity).ToString("0.################################", CultureInfo.InvariantCulture)));
            }
            else
            {
                xml.Append(this.GetDataTableCellXml(MrpColumn.Quantity, (purchasingCalculatedQuantity.HasValue ? purchasingCalculatedQuantity.Value : row.Quantity).ToString("0.################################", CultureInfo.InvariantCulture)));
                xml.Append(this.GetDataTableCellXml(MrpColumn.BaseUnitOfMeasureQuantity, (inventoryCalculatedQuantity.HasValue ? inventoryCalculatedQuantity.Value : row.InventoryUnitOfMeasureQuantity).ToString("0.################################", CultureInfo.InvariantCulture)));
            }
            xml.Append(this.GetDataTableCellXml(MrpColumn.DefaultUnitOfMeasureGroupCode, defaultGroup));
            // isDemand changes which default code is returned. The same call is repeated for the
            // UnitOfMeasureCode cell when a purchasing quantity was calculated.
            xml.Append(this.GetDataTableCellXml(MrpColumn.DefaultUnitOfMeasureCode, GetDefaultUnitOfMeasureCode(row.ItemCode, isDemand)));
            // Dates are written as eight digits in year, month, day order, with no separators.
            xml.Append(this.GetDataTableCellXml(MrpColumn.ReleaseDate, row.ReleaseDate.ToString("yyyyMMdd")));
            xml.Append(this.GetDataTableCellXml(MrpColumn.DueDate, row.DueDate.ToString("yyyyMMdd")));
            xml.Append(this.GetDataTableCellXml(MrpColumn.DueTime, row.DueTime));
            xml.Append(this.GetDataTableCellXml(MrpColumn.InternalLeadTime, row.InternalLeadTime));
            xml.Append(this.GetDataTableCellXml(MrpColumn.OriginalDueDate, row.OriginalDueDate.ToString("yyyyMMdd")));
            // This code is used for the name cells and the special price lookup. The pricing calls
            // below repeat the same vendorCode-or-row choice inline.
            var businessPartnerCode = !String.IsNullOrEmpty(vendorCode) ? vendorCode : row.BusinessPartnerCode;
            // Cached names come from VendorsNames. A code that is not cached but non-empty has its
            // name fetched through GetVendorName. An empty code adds neither BusinessPartnerCode
            // nor BusinessPartnerName, so those cells are absent from the row.
            if (VendorsNames.ContainsKey(businessPartnerCode))
            {
                xml.Append(this.GetDataTableCellXml(MrpColumn.BusinessPartnerCode, businessPartnerCode));
                xml.Append(this.GetDataTableCellXml(MrpColumn.BusinessPartnerName, VendorsNames[businessPartnerCode]));
            }
            else if (!String.IsNullOrEmpty(businessPartnerCode))
            {
                xml.Append(this.GetDataTableCellXml(MrpColumn.BusinessPartnerCode, businessPartnerCode));
                xml.Append(this.GetDataTableCellXml(MrpColumn.BusinessPartnerName, GetVendorName("", businessPartnerCode)));
            }

            // The special price is looked up once for every order type. For purchase orders it is
            // a first-level choice. For other non-manufacturing rows it is only a fallback inside
            // the business partner price chain. The branches treat a Price of -1 as no special
            // price.
            var vendorSpecialPrice = VendorSpecialPrice.GetVendorSpecialPrice("", row.ItemCode, businessPartnerCode);
            // Only the system-determined price path of the final else branch sets
            // vendorCurrencyCode. The PriceAfterDiscountWithCurrency and Total cells read it
            // later.
            var vendorCurrencyCode = "";
            // Manufacturing orders are priced from the item costing price, not from any vendor
            // price. The row's price fields stay untouched on this path.
            if (isManufacturingOrder)
            {
                // The revision comes from ItemsRevisions when cached, and from GetRevision
                // otherwise. This method does not store the result, so the RevisionCode cells near
                // the end repeat the same lookup for uncached items.
                var revisionCode = ItemsRevisions.ContainsKey(row.ItemCode) ? ItemsRevisions[row.ItemCode].Code : GetRevision(row.ItemCode).Code;
                totalCost = this.GetItemCostingPrice(row.ItemCode, revisionCode, row.TargetWarehouseCode);
                xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, totalCost.ToString("0.################################", CultureInfo.InvariantCulture)));
                // UnitPriceWithCurrency is added only when the conversion reports Success, so a
                // failed conversion leaves that cell out of the row rather than writing it empty.
                var result = StaticPriceCurrencyConverter.Convert("", totalCost.ToString("0.################################", CultureInfo.InvariantCulture));
                if (result.Success)
                {
                    xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                }
            }
            else if (isPurchaseOrder)
            {
                // Purchase orders take the first price source that applies, in this order: blanket
                // agreement, system-determined price, vendor special price, unit of measure price,
                // business partner price. The agreement match uses the calculated inventory
                // quantity when present, otherwise row.Quantity.
                blanketAgreementData = GetMatchingBlanketAgreementNo(!String.IsNullOrEmpty(vendorCode) ? vendorCode : row.BusinessPartnerCode, row.DueDate, row.ItemCode, inventoryCalculatedQuantity.HasValue ? inventoryCalculatedQuantity.Value : row.Quantity);
                if (blanketAgreementData.UseBlanketAgreementPrice)
                {
                    // On this path, and on the special price path below, the row's UnitPrice,
                    // DiscountInPercentage and PriceAfterDiscount are not changed. The later
                    // discount and PriceAfterDiscount cells show whatever the row already held.
                    xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, blanketAgreementData.Price.ToString(CultureInfo.InvariantCulture)));
                    string currencyCode = "";
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, (blanketAgreementData.Price).ToString());
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                    }
                }
                else if (UseSapDeterminedPriceForPurchase)
                {
                    // The system-determined price is asked for today's date and the row's own
                    // Quantity and unit of measure entry. Calculated quantities are not used here.
                    var priceData = GetSapDeterminedPrice(!String.IsNullOrEmpty(vendorCode) ? vendorCode : row.BusinessPartnerCode, row.ItemCode, row.Quantity, DateTime.Today, row.UnitOfMeasureEntry);
                    // The returned price is scaled by ItemsPerUnit. For example, 4 with
                    // ItemsPerUnit 12 gives UnitPrice 48. The returned discount replaces the row's
                    // discount.
                    row.UnitPrice = priceData.Price * row.ItemsPerUnit;
                    row.DiscountInPercentage = priceData.Discount;
                    // A discount of 100 or more clamps PriceAfterDiscount to 0, so it never goes
                    // negative. Otherwise UnitPrice 48 with 25 percent gives (48 / 100) * 75 = 36.
                    if (row.DiscountInPercentage >= 100)
                    {
                        row.PriceAfterDiscount = 0;
                    }
                    else
                    {
                        row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                    }
                    xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, row.UnitPrice.ToString(CultureInfo.InvariantCulture)));
                    string currencyCode = "";
                    // The converter receives the price and currency code joined by one space, such
                    // as "48 EUR". Its CurrencyCode result becomes a cell only when the conversion
                    // succeeds.
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", row.UnitPrice.ToString(), priceData.CurrencyCode));
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                        xml.Append(this.GetDataTableCellXml(MrpColumn.CurrencyCode, result.CurrencyCode));
                    }
                }
                else if (vendorSpecialPrice.Price != -1)
                {
                    // The special price is written as it is, without ItemsPerUnit scaling. The
                    // special price discount is not applied on this path.
                    xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, vendorSpecialPrice.Price.ToString(CultureInfo.InvariantCulture)));
                    string currencyCode = "";
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", vendorSpecialPrice.Price.ToString(), vendorSpecialPrice.CurrencyCode));
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                    }
                }
                else if (!String.IsNullOrEmpty(defaultGroup) && defaultGroup != "-1")
                {
                    // This path is tried only when the group code is neither empty nor "-1". A
                    // positive price is scaled by ItemsPerUnit, while the row's existing discount
                    // and currency code are kept.
                    MRPBaseQueries query = new MRPBaseQueries();
                    var price = query.GetUoMPrice("", row.ItemCode, row.UnitOfMeasureCode);
                    // A price of zero or less falls through to the business partner price chain in
                    // the else block.
                    if (price > 0)
                    {
                        row.UnitPrice = price * row.ItemsPerUnit;
                        if (row.DiscountInPercentage >= 100)
                        {
                            row.PriceAfterDiscount = 0;
                        }
                        else
                        {
                            row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                        }
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, row.UnitPrice.ToString(CultureInfo.InvariantCulture)));
                        string currencyCode = "";
                        var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", row.UnitPrice.ToString(), row.CurrencyCode));
                        if (result.Success)
                        {
                            xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                            xml.Append(this.GetDataTableCellXml(MrpColumn.CurrencyCode, result.CurrencyCode));
                        }
                    }
                    else
                    {
                        // Fallback chain: a positive business partner price with its currency,
                        // else the special price with its currency and discount, else zeros. Every
                        // case sets PriceAfterDiscount before the cells are written.
                        var priceData = GetBusinessPartnerPrice(!String.IsNullOrEmpty(vendorCode) ? vendorCode : row.BusinessPartnerCode, row.ItemCode);
                        if (priceData.Price > 0)
                        {
                            row.UnitPrice = priceData.Price * row.ItemsPerUnit;
                            row.CurrencyCode = priceData.Currency;
                            if (row.DiscountInPercentage >= 100)
                            {
                                row.PriceAfterDiscount = 0;
                            }
                            else
                            {
                                row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                            }
                        }
                        else if (vendorSpecialPrice.Price != -1)
                        {
                            row.UnitPrice = vendorSpecialPrice.Price * row.ItemsPerUnit;
                            row.CurrencyCode = vendorSpecialPrice.CurrencyCode;
                            // Unlike the business partner price, the special price brings its own
                            // discount, which replaces the row's discount.
                            row.DiscountInPercentage = vendorSpecialPrice.Discount;
                            if (row.DiscountInPercentage >= 100)
                            {
                                row.PriceAfterDiscount = 0;
                            }
                            else
                            {
                                row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                            }
                        }
                        else if (vendorSpecialPrice.Price == -1)
                        {
                            // With UnitPrice and discount set to 0, the else branch runs and
                            // PriceAfterDiscount also becomes 0.
                            row.UnitPrice = 0;
                            row.CurrencyCode = "";
                            row.DiscountInPercentage = 0;
                            if (row.DiscountInPercentage >= 100)
                            {
                                row.PriceAfterDiscount = 0;
                            }
                            else
                            {
                                row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                            }
                        }
                        // This cell is written whichever link of the chain set UnitPrice,
                        // including the zero case.
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, row.UnitPrice.ToString(CultureInfo.InvariantCulture)));
                        string currencyCode = "";
                        var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", row.UnitPrice.ToString(), row.CurrencyCode));
                        if (result.Success)
                        {
                            xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                            xml.Append(this.GetDataTableCellXml(MrpColumn.CurrencyCode, result.CurrencyCode));
                        }
                    }
                }
                else
                {
                    // This runs when the group code is empty or "-1". It is the same three-step
                    // chain as the unit of measure fallback above.
                    var priceData = GetBusinessPartnerPrice(!String.IsNullOrEmpty(vendorCode) ? vendorCode : row.BusinessPartnerCode, row.ItemCode);
                    if (priceData.Price > 0)
                    {
                        row.UnitPrice = priceData.Price * row.ItemsPerUnit;
                        row.CurrencyCode = priceData.Currency;
                        if (row.DiscountInPercentage >= 100)
                        {
                            row.PriceAfterDiscount = 0;
                        }
                        else
                        {
                            row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                        }
                    }
                    else if (vendorSpecialPrice.Price != -1)
                    {
                        row.UnitPrice = vendorSpecialPrice.Price * row.ItemsPerUnit;
                        row.CurrencyCode = vendorSpecialPrice.CurrencyCode;
                        row.DiscountInPercentage = vendorSpecialPrice.Discount;
                        if (row.DiscountInPercentage >= 100)
                        {
                            row.PriceAfterDiscount = 0;
                        }
                        else
                        {
                            row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                        }
                    }
                    else if (vendorSpecialPrice.Price == -1)
                    {
                        row.UnitPrice = 0;
                        row.CurrencyCode = "";
                        row.DiscountInPercentage = 0;
                        if (row.DiscountInPercentage >= 100)
                        {
                            row.PriceAfterDiscount = 0;
                        }
                        else
                        {
                            row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                        }
                    }
                    xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, row.UnitPrice.ToString(CultureInfo.InvariantCulture)));
                    string currencyCode = "";
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", row.UnitPrice.ToString(), row.CurrencyCode));
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                        xml.Append(this.GetDataTableCellXml(MrpColumn.CurrencyCode, result.CurrencyCode));
                    }
                }
            }
            else
            {
                // Rows that are neither manufacturing nor purchase orders use no blanket
                // agreement, and the special price only appears as the last fallback. The order is
                // system-determined price, unit of measure price, then the business partner chain.
                if (UseSapDeterminedPriceForPurchase)
                {
                    var priceData = GetSapDeterminedPrice(!String.IsNullOrEmpty(vendorCode) ? vendorCode : row.BusinessPartnerCode, row.ItemCode, row.Quantity, DateTime.Today, row.UnitOfMeasureEntry);
                    // Setting vendorCurrencyCode here is what lets the later
                    // PriceAfterDiscountWithCurrency and Total cells use the price's currency. The
                    // other paths leave it empty, and row.CurrencyCode is used instead.
                    vendorCurrencyCode = priceData.CurrencyCode;
                    row.UnitPrice = priceData.Price * row.ItemsPerUnit;
                    row.DiscountInPercentage = priceData.Discount;
                    if (row.DiscountInPercentage >= 100)
                    {
                        row.PriceAfterDiscount = 0;
                    }
                    else
                    {
                        row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                    }
                    xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, row.UnitPrice.ToString(CultureInfo.InvariantCulture)));
                    string currencyCode = "";
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", row.UnitPrice.ToString(), priceData.CurrencyCode));
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                        xml.Append(this.GetDataTableCellXml(MrpColumn.CurrencyCode, result.CurrencyCode));
                    }
                }
                else if (!String.IsNullOrEmpty(defaultGroup) && defaultGroup != "-1")
                {
                    // Same unit of measure price step as the purchase order branch: only a
                    // positive price is taken, and the row's discount and currency code are kept.
                    MRPBaseQueries query = new MRPBaseQueries();
                    var price = query.GetUoMPrice("", row.ItemCode, row.UnitOfMeasureCode);
                    if (price > 0)
                    {
                        row.UnitPrice = price * row.ItemsPerUnit;
                        if (row.DiscountInPercentage >= 100)
                        {
                            row.PriceAfterDiscount = 0;
                        }
                        else
                        {
                            row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                        }
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, row.UnitPrice.ToString(CultureInfo.InvariantCulture)));
                        string currencyCode = "";
                        var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", row.UnitPrice.ToString(), row.CurrencyCode));
                        if (result.Success)
                        {
                            xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                            xml.Append(this.GetDataTableCellXml(MrpColumn.CurrencyCode, result.CurrencyCode));
                        }
                    }
                    else
                    {
                        // Same chain as in the purchase order branch: business partner price, then
                        // special price, then zero.
                        var priceData = GetBusinessPartnerPrice(!String.IsNullOrEmpty(vendorCode) ? vendorCode : row.BusinessPartnerCode, row.ItemCode);
                        if (priceData.Price > 0)
                        {
                            row.UnitPrice = priceData.Price * row.ItemsPerUnit;
                            row.CurrencyCode = priceData.Currency;
                            if (row.DiscountInPercentage >= 100)
                            {
                                row.PriceAfterDiscount = 0;
                            }
                            else
                            {
                                row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                            }
                        }
                        else if (vendorSpecialPrice.Price != -1)
                        {
                            row.UnitPrice = vendorSpecialPrice.Price * row.ItemsPerUnit;
                            row.CurrencyCode = vendorSpecialPrice.CurrencyCode;
                            row.DiscountInPercentage = vendorSpecialPrice.Discount;
                            if (row.DiscountInPercentage >= 100)
                            {
                                row.PriceAfterDiscount = 0;
                            }
                            else
                            {
                                row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                            }
                        }
                        else if (vendorSpecialPrice.Price == -1)
                        {
                            row.UnitPrice = 0;
                            row.CurrencyCode = "";
                            row.DiscountInPercentage = 0;
                            if (row.DiscountInPercentage >= 100)
                            {
                                row.PriceAfterDiscount = 0;
                            }
                            else
                            {
                                row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                            }
                        }
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, row.UnitPrice.ToString(CultureInfo.InvariantCulture)));
                        string currencyCode = "";
                        var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", row.UnitPrice.ToString(), row.CurrencyCode));
                        if (result.Success)
                        {
                            xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                            xml.Append(this.GetDataTableCellXml(MrpColumn.CurrencyCode, result.CurrencyCode));
                        }
                    }
                }
                else
                {
                    // Reached when the group code is empty or "-1". It runs the same business
                    // partner, special price and zero chain.
                    var priceData = GetBusinessPartnerPrice(!String.IsNullOrEmpty(vendorCode) ? vendorCode : row.BusinessPartnerCode, row.ItemCode);
                    if (priceData.Price > 0)
                    {
                        row.UnitPrice = priceData.Price * row.ItemsPerUnit;
                        row.CurrencyCode = priceData.Currency;
                        if (row.DiscountInPercentage >= 100)
                        {
                            row.PriceAfterDiscount = 0;
                        }
                        else
                        {
                            row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                        }
                    }
                    else if (vendorSpecialPrice.Price != -1)
                    {
                        row.UnitPrice = vendorSpecialPrice.Price * row.ItemsPerUnit;
                        row.CurrencyCode = vendorSpecialPrice.CurrencyCode;
                        row.DiscountInPercentage = vendorSpecialPrice.Discount;
                        if (row.DiscountInPercentage >= 100)
                        {
                            row.PriceAfterDiscount = 0;
                        }
                        else
                        {
                            row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                        }
                    }
                    else if (vendorSpecialPrice.Price == -1)
                    {
                        row.UnitPrice = 0;
                        row.CurrencyCode = "";
                        row.DiscountInPercentage = 0;
                        if (row.DiscountInPercentage >= 100)
                        {
                            row.PriceAfterDiscount = 0;
                        }
                        else
                        {
                            row.PriceAfterDiscount = (row.UnitPrice / 100) * (100 - row.DiscountInPercentage);
                        }
                    }
                    xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPrice, row.UnitPrice.ToString(CultureInfo.InvariantCulture)));
                    string currencyCode = "";
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", row.UnitPrice.ToString(), row.CurrencyCode));
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.UnitPriceWithCurrency, result.ConvertedValue));
                        xml.Append(this.GetDataTableCellXml(MrpColumn.CurrencyCode, result.CurrencyCode));
                    }
                }
            }
            // The discount cell is written for every order type. For manufacturing orders it is
            // the row's own value, since their pricing path never changes it.
            xml.Append(this.GetDataTableCellXml(MrpColumn.DiscountInPercentage, row.DiscountInPercentage.ToString(CultureInfo.InvariantCulture)));
            if (isManufacturingOrder)
            {
                // Manufacturing orders apply the row discount to the costing price here. For
                // example, 80 with 25 percent gives 60, and 100 percent or more gives 0.
                if (row.DiscountInPercentage >= 100)
                {
                    totalCost = 0;
                }
                else
                {
                    totalCost = (totalCost / 100) * (100 - row.DiscountInPercentage);
                }
                // For manufacturing orders PriceAfterDiscount comes from the discounted costing
                // price. row.PriceAfterDiscount is not used.
                xml.Append(this.GetDataTableCellXml(MrpColumn.PriceAfterDiscount, totalCost.ToString("0.################################", CultureInfo.InvariantCulture)));
                var result = StaticPriceCurrencyConverter.Convert("", totalCost.ToString("0.################################", CultureInfo.InvariantCulture));
                if (result.Success)
                {
                    xml.Append(this.GetDataTableCellXml(MrpColumn.PriceAfterDiscountWithCurrency, result.ConvertedValue));
                }
            }
            else
            {
                // The other order types write row.PriceAfterDiscount as the pricing chain left it.
                // On the blanket agreement and special price paths that is the value the row
                // arrived with.
                xml.Append(this.GetDataTableCellXml(MrpColumn.PriceAfterDiscount, row.PriceAfterDiscount.ToString("0.################################", CultureInfo.InvariantCulture)));
                string currencyCode = "";
                // The vendor currency is used when it is set and differs from LocalCurrency, and
                // row.CurrencyCode is used otherwise. vendorCurrencyCode is empty
                // unless the system-determined branch set it.
                var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", row.PriceAfterDiscount.ToString("0.################################", CultureInfo.InvariantCulture), (!String.IsNullOrEmpty(vendorCurrencyCode) && vendorCurrencyCode != LocalCurrency) ? vendorCurrencyCode : row.CurrencyCode));
                if (result.Success)
                {
                    xml.Append(this.GetDataTableCellXml(MrpColumn.PriceAfterDiscountWithCurrency, result.ConvertedValue));
                }
            }
            xml.Append(this.GetDataTableCellXml(MrpColumn.TargetWarehouseCode, row.TargetWarehouseCode));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemGroupCode, row.ItemGroupCode));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ManufacturerCode, row.ManufacturerCode));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemBarcode, row.ItemBarcode));
            if (isManufacturingOrder)
            {
                string currencyCode = "";
                // Total is the discounted costing price times the calculated inventory quantity.
                // Because that quantity is nullable, the product has no value when none was
                // passed.
                var result = StaticPriceCurrencyConverter.Convert(currencyCode, (totalCost * inventoryCalculatedQuantity).ToString());
                if (result.Success)
                {
                    xml.Append(this.GetDataTableCellXml(MrpColumn.Total, result.ConvertedValue));
                }
            }
            else if (isPurchaseOrder)
            {
                // The blanket agreement total multiplies the agreement price by the calculated
                // inventory quantity, with no discount and no division by ItemsPerUnit.
                if (blanketAgreementData.UseBlanketAgreementPrice)
                {
                    string currencyCode = "";
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, (blanketAgreementData.Price * inventoryCalculatedQuantity).ToString());
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.Total, result.ConvertedValue));
                    }
                }
                else
                {
                    string currencyCode = "";
                    // UnitPrice holds a per-purchasing-unit price (price times ItemsPerUnit), so
                    // dividing by ItemsPerUnit brings the total back to inventory units. For
                    // example, PriceAfterDiscount 48, quantity 24 and ItemsPerUnit 12 give 96.
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, (((row.PriceAfterDiscount * inventoryCalculatedQuantity) / row.ItemsPerUnit)).ToString());
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.Total, result.ConvertedValue));
                    }
                }
            }
            else
            {
                // If the vendor currency (or the row currency when none was set) differs from local
                // currency, the price is scaled by the rate for today and labelled with
                // LocalCurrency. Otherwise it is passed without a currency suffix.
                if (String.IsNullOrEmpty(vendorCurrencyCode)) vendorCurrencyCode = row.CurrencyCode;
                // With PriceAfterDiscount 45, ratio 2, quantity 10 and ItemsPerUnit 5, the total
                // passed on is 45 * 2 * 10 / 5 = 180, followed by the LocalCurrency code.
                string pricingListCurrency = vendorCurrencyCode;
                double ratio = 1;
                if (!String.IsNullOrEmpty(vendorCurrencyCode) && vendorCurrencyCode != LocalCurrency)
                {
                    pricingListCurrency = LocalCurrency;
                    ratio = GetCurrencyRatio(vendorCurrencyCode, DateTime.Today);
                    string currencyCode = "";
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, string.Format("{0} {1}", (((row.PriceAfterDiscount * ratio) * inventoryCalculatedQuantity) / row.ItemsPerUnit), pricingListCurrency));
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.Total, result.ConvertedValue));
                    }
                }
                else
                {
                    string currencyCode = "";
                    // Same inventory-unit total as the purchase order path, with no ratio and no
                    // currency suffix.
                    var result = StaticPriceCurrencyConverter.Convert(currencyCode, (((row.PriceAfterDiscount * inventoryCalculatedQuantity) / row.ItemsPerUnit)).ToString());
                    if (result.Success)
                    {
                        xml.Append(this.GetDataTableCellXml(MrpColumn.Total, result.ConvertedValue));
                    }
                }
            }
            xml.Append(this.GetDataTableCellXml(MrpColumn.Origin, row.Origin.ToString()));
            // Repeats the base quantity value: the calculated inventory quantity when present,
            // otherwise the row's.
            xml.Append(this.GetDataTableCellXml(MrpColumn.InventoryUnitOfMeasureQuantity, (inventoryCalculatedQuantity.HasValue ? inventoryCalculatedQuantity.Value : row.InventoryUnitOfMeasureQuantity).ToString("0.################################", CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemsPerUnit, row.ItemsPerUnit.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ExceptionDetails, row.ExceptionDetails));
            xml.Append(this.GetDataTableCellXml(MrpColumn.DocumentEntry, row.DocumentEntry));
            xml.Append(this.GetDataTableCellXml(MrpColumn.BusinessPlace, row.BusinessPlace));
            xml.Append(this.GetDataTableCellXml(MrpColumn.BusinessPlaceName, GetBusinessPlaceName(row.BusinessPlace)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.GrossPrice, row.GrossPrice.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemMinimumOrderQuantity, row.ItemMinimumOrderQuantity.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemOrderMultiple, row.ItemOrderMultiple.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemLeadTime, row.ItemLeadTime.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.SourceWarehouseCode, row.SourceWarehouseCode));
            xml.Append(this.GetDataTableCellXml(MrpColumn.FirstRequestDate, row.FirstRequestDate.ToString("yyyyMMdd")));
            // When a purchasing quantity was calculated, the item's default unit of measure
            // replaces the row's, matching the quantity written above. Otherwise the row's own
            // code is kept.
            string defaultUoMCode = purchasingCalculatedQuantity.HasValue ? GetDefaultUnitOfMeasureCode(row.ItemCode, isDemand) : row.UnitOfMeasureCode;
            // A null unitOfMeasure, either because no purchasing quantity was passed or because
            // the lookup returned none, makes the name and entry cells fall back to the row's
            // values.
            UnitOfMeasure unitOfMeasure = purchasingCalculatedQuantity.HasValue ? GetUnitOfMeasure(row.ItemCode, defaultUoMCode) : null;
            xml.Append(this.GetDataTableCellXml(MrpColumn.UnitOfMeasureCode, defaultUoMCode));
            xml.Append(this.GetDataTableCellXml(MrpColumn.UnitOfMeasure, unitOfMeasure != null ? unitOfMeasure.Name : row.UnitOfMeasure));
            xml.Append(this.GetDataTableCellXml(MrpColumn.UnitOfMeasureEntry, unitOfMeasure != null ? unitOfMeasure.Entry : row.UnitOfMeasureEntry));

            xml.Append(this.GetDataTableCellXml(MrpColumn.BlanketAgreementAbsoluteId, row.BlanketAgreementAbsoluteId));
            xml.Append(this.GetDataTableCellXml(MrpColumn.OutlineAgreementRowNo, row.OutlineAgreementRowNo));
            xml.Append(this.GetDataTableCellXml(MrpColumn.IgnoreAgreementPrice, row.IgnoreAgreementPrice ? "Y" : "N"));
            // Purchase orders take the agreement number from the match made during pricing. Other
            // types use the number stored on the row.
            if (row.OrderType == OrderType.PurchaseOrder)
            {
                // Any exception while reading or writing the matched number writes an empty
                // BlanketAgreementNo cell instead.
                try
                {
                    xml.Append(this.GetDataTableCellXml(MrpColumn.BlanketAgreementNo, blanketAgreementData.Number));
                }
                catch
                {
                    xml.Append(this.GetDataTableCellXml(MrpColumn.BlanketAgreementNo, ""));
                }
            }
            else
            {
                // A stored agreement number of 0 is written as an empty cell. Any other number is
                // written as text.
                xml.Append(this.GetDataTableCellXml(MrpColumn.BlanketAgreementNo, row.BlanketAgreementNo == 0 ? "" : row.BlanketAgreementNo.ToString()));
            }
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemProcurementMethod, row.ItemProcurementMethod.ToString()));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemOrderInterval, row.ItemOrderInterval.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemToleranceDays, row.ItemToleranceDays));
            xml.Append(this.GetDataTableCellXml(MrpColumn.ItemComponentWarehouse, row.ItemComponentWarehouse.ToString()));
            xml.Append(this.GetDataTableCellXml(MrpColumn.MrpProcurementMethod, row.MrpProcurementMethod.ToString()));
            xml.Append(this.GetDataTableCellXml(MrpColumn.MrpOrderInterval, row.MrpOrderInterval.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.MrpOrderMultiple, row.MrpOrderMultiple.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.MrpMinimumOrderQuantity, row.MrpMinimumOrderQuantity.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.MrpLeadTime, row.MrpLeadTime.ToString(CultureInfo.InvariantCulture)));
            xml.Append(this.GetDataTableCellXml(MrpColumn.MrpToleranceDays, row.MrpToleranceDays));
            xml.Append(this.GetDataTableCellXml(MrpColumn.MrpComponentWarehouse, row.MrpComponentWarehouse.ToString()));
            // Revision code and name come from the ItemsRevisions cache when present. Otherwise
            // GetRevision is called again, as it was during manufacturing order pricing.
            if (ItemsRevisions.ContainsKey(row.ItemCode))
            {
                xml.Append(this.GetDataTableCellXml(MrpColumn.RevisionCode, ItemsRevisions[row.ItemCode].Code));
                xml.Append(this.GetDataTableCellXml(MrpColumn.RevisionName, ItemsRevisions[row.ItemCode].Name));
            }
            else
            {
                Revision revision = this.GetRevision(row.ItemCode);
                xml.Append(this.GetDataTableCellXml(MrpColumn.RevisionCode, revision.Code));
                xml.Append(this.GetDataTableCellXml(MrpColumn.RevisionName, revision.Name));
            }
            // Closes the element opened when the builder was created. The result is the single row
            // string returned to the caller.
            xml.Append("</Row>");
            return xml.ToString();
        }
        #endregion
    }
}
