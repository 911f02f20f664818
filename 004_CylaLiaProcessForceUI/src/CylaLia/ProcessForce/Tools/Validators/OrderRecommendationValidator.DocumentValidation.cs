/*
 * Builds SAP Business One documents from checked order recommendations and adds them through the
 * DI API: purchase quotations, purchase orders and manufacturing orders, plus production orders
 * for coproducts. Each validator first rejects a recommendation that is unchecked or of another
 * order type; the purchase validators also reject a missing vendor. Only then does it fill a
 * document, call Add and map the result to a ValidationCode. Purchase orders also gather the other
 * checked purchase-order recommendations for the same vendor into extra lines. Exceptions are
 * rethrown with a prefixed message and the original as inner exception.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Base;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Language;

namespace CylaLia.ProcessForce.Tools.Validators
{
    internal partial class OrderRecommendationValidator
    {
        /// <summary>
        /// Guards run in order (creation flag, order type, vendor), so an unchecked recommendation
        /// reports OrderIsNotCheckedForCreation even if its type is wrong. On success the literal 5
        /// is cast to ValidationCode, otherwise -7000.
        /// </summary>
        private static ValidationCode ValidatePurchaseQuotation(OrderData data)
        {
            if (!data.Create)
            {
                return ValidationCode.OrderIsNotCheckedForCreation;
            }

            if (data.OrderType != OrderType.PurchaseQuotation)
            {
                return ValidationCode.InvalidOrderTypeError;
            }

            if (string.IsNullOrEmpty(data.VendorCode))
            {
                return ValidationCode.VendorCodeNotDefined;
            }

            try
            {
                // Document, required and tax dates come from the company date rather than the
                // local clock; only the due date comes from the recommendation.
                var purQuoDocument = (SAPbobsCOM.Documents)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oPurchaseQuotations);
                purQuoDocument.CardCode = data.VendorCode;
                purQuoDocument.DocDate = ConnectionHolder.GetCompanyDate();
                purQuoDocument.DocDueDate = data.DueDate;
                purQuoDocument.RequriedDate = ConnectionHolder.GetCompanyDate();
                purQuoDocument.TaxDate = ConnectionHolder.GetCompanyDate();
                purQuoDocument.Lines.SetCurrentLine(0);
                purQuoDocument.Lines.ItemCode = data.ItemCode;
                purQuoDocument.Lines.WarehouseCode = data.WarehouseCode;
                purQuoDocument.Lines.RequiredQuantity = data.Quantity;
                purQuoDocument.Lines.Quantity = data.Quantity;
                purQuoDocument.Lines.RequiredDate = ConnectionHolder.GetCompanyDate();
                // An empty BlanketAgreementId or "0" means no agreement. A non-numeric value makes
                // Convert.ToInt32 throw, which the catch below rewraps.
                if (!string.IsNullOrEmpty(data.BlanketAgreementId) && data.BlanketAgreementId != "0")
                {
                    // The agreement number is set only when this lookup returns a non-empty
                    // string, and that string must itself parse as an integer.
                    string blaId = GetBlanketAgreementId(Convert.ToInt32(data.BlanketAgreementId));

                    if (!string.IsNullOrEmpty(blaId))
                    {
                        purQuoDocument.Lines.AgreementNo = Convert.ToInt32(blaId);
                    }
                }
                purQuoDocument.Lines.Add();
                // DI API Add returns 0 on success, so 0 maps to 5 and any other return code to
                // -7000.
                return (ValidationCode)(purQuoDocument.Add() == 0 ? 5 : -7000);
            }
            catch (Exception ex)
            {
                throw new Exception($"Purchase Quotation validation failure: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Only the purchase-order validator takes the full recommendation list, because it merges
        /// every checked recommendation for the same vendor into one document.
        /// </summary>
        private static ValidationCode ValidatePurchaseOrder(OrderData data,
            List<OrderData> orderRecommendations)
        {
            if (!data.Create)
            {
                return ValidationCode.OrderIsNotCheckedForCreation;
            }

            if (data.OrderType != OrderType.PurchaseOrder)
            {
                return ValidationCode.InvalidOrderTypeError;
            }

            if (string.IsNullOrEmpty(data.VendorCode))
            {
                return ValidationCode.VendorCodeNotDefined;
            }

            try
            {
                var purchaseOrderDocument = (SAPbobsCOM.Documents)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oPurchaseOrders);
                purchaseOrderDocument.CardCode = data.VendorCode;
                purchaseOrderDocument.DocDate = ConnectionHolder.GetCompanyDate();
                purchaseOrderDocument.DocDueDate = data.DueDate;
                purchaseOrderDocument.TaxDate = ConnectionHolder.GetCompanyDate();
                // The header discount comes only from data, so merged lines from other
                // recommendations fall under the same document discount.
                purchaseOrderDocument.DiscountPercent = data.Discount;
                purchaseOrderDocument.Lines.SetCurrentLine(0);
                purchaseOrderDocument.Lines.ItemCode = data.ItemCode;
                purchaseOrderDocument.Lines.Quantity = data.Quantity;
                purchaseOrderDocument.Lines.WarehouseCode = data.WarehouseCode;
                purchaseOrderDocument.Lines.UnitPrice = data.PriceUnit;
                purchaseOrderDocument.Lines.Currency = data.CurrencyCode;
                if (!string.IsNullOrEmpty(data.BlanketAgreementId) && data.BlanketAgreementId != "0")
                {
                    string blaId = GetBlanketAgreementId(Convert.ToInt32(data.BlanketAgreementId));

                    if (!string.IsNullOrEmpty(blaId))
                    {
                        purchaseOrderDocument.Lines.AgreementNo = Convert.ToInt32(blaId);
                    }
                }
                // Lines.Add appends a new line, so the loop below can address it with
                // SetCurrentLine(iter).
                purchaseOrderDocument.Lines.Add();

                // The filter usually includes data itself; the Equals check below skips it so its
                // line is not written twice.
                List<OrderData> orders = orderRecommendations
                    .Where(child => child.Create && child.VendorCode == data.VendorCode && child.OrderType == OrderType.PurchaseOrder).ToList();

                if (orders.Count > 0)
                {
                    var iter = 1;
                    foreach (var purchaseOrder in orders)
                    {
                        if (!purchaseOrder.Equals(data))
                        {
                            purchaseOrderDocument.Lines.SetCurrentLine(iter);
                            purchaseOrderDocument.Lines.ItemCode = purchaseOrder.ItemCode;
                            purchaseOrderDocument.Lines.Quantity = purchaseOrder.Quantity;
                            purchaseOrderDocument.Lines.WarehouseCode = purchaseOrder.WarehouseCode;
                            purchaseOrderDocument.Lines.UnitPrice = purchaseOrder.PriceUnit;
                            purchaseOrderDocument.Lines.Currency = purchaseOrder.CurrencyCode;
                            if (!String.IsNullOrEmpty(purchaseOrder.BlanketAgreementId) && purchaseOrder.BlanketAgreementId != "0")
                            {
                                string blaId = GetBlanketAgreementId(Convert.ToInt32(purchaseOrder.BlanketAgreementId));
                                if (!string.IsNullOrEmpty(blaId))
                                {
                                    purchaseOrderDocument.Lines.AgreementNo = Convert.ToInt32(blaId);
                                }
                            }
                            purchaseOrderDocument.Lines.Add();
                            // iter grows only for lines actually written, so skipped entries leave
                            // no gaps.
                            iter++;
                        }
                    }
                }
                // A single Add creates the whole merged order: 0 maps to 2, any failure to -2000.
                return (ValidationCode)(purchaseOrderDocument.Add() == 0 ? 2 : -2000);
            }
            catch (Exception ex)
            {
                throw new Exception($"Purchase Order validation failure: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Unlike the purchase validators there is no vendor check, and the document is built
        /// through the UDO factory instead of the DI API business objects.
        /// </summary>
        private static ValidationCode ValidateManufacturingOrder(OrderData data)
        {
            if (!data.Create)
            {
                return ValidationCode.OrderIsNotCheckedForCreation;
            }

            if (data.OrderType != OrderType.ManufacturingOrder)
            {
                return ValidationCode.InvalidOrderTypeError;
            }

            try
            {
                // Without a revision code the item's default bill of materials is used; otherwise
                // the one matching item and revision.
                var bomCode = string.IsNullOrEmpty(data.RevisionCode)
                    ? GetBomDefaultCode(data.ItemCode)
                    : GetBomCode(data.ItemCode, data.RevisionCode);

                // An empty BOM code stops here before any document is created.
                if (String.IsNullOrEmpty(bomCode))
                {
                    return ValidationCode.InvalidBillOfMaterialsError;
                }

                var manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                manufacturingOrder.U_BOMCode = bomCode;
                manufacturingOrder.Series = GeneralSettings.MrpManufacturingOrderSeries;
                manufacturingOrder.U_Quantity = data.Quantity;
                manufacturingOrder.U_Status = ManufacturingOrderStatus.Released;
                // Required date, planned start and planned end all take the release date, so the
                // order is planned as a single day.
                manufacturingOrder.U_RequiredDate = data.ReleaseDate;
                manufacturingOrder.U_PlannedStartDate = data.ReleaseDate;
                manufacturingOrder.U_PlannedEndDate = data.ReleaseDate;
                manufacturingOrder.U_Warehouse = data.WarehouseCode;
                (manufacturingOrder as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder)
                    .ProductionOrderOriginType = BoProductionOrderOriginEnum.bopooMRP;

                // Coproduct production orders are added before the manufacturing order itself. If
                // any fails, the manufacturing order is not added, but orders already added stay
                // in place.
                if (!CreateCoproductProductionOrders(manufacturingOrder))
                {
                    return ValidationCode.CoproductProductionOrderAddingError;
                }

                // The integer result of Add is cast straight to ValidationCode with no remapping.
                return (ValidationCode)manufacturingOrder.Add();
            }
            catch (Exception ex)
            {
                // The translated text is used as a format string with the inner message as its
                // argument.
                throw new Exception(
                    string.Format(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrderValidationFailure"),
                        ex.Message), ex);
            }
        }

        /// <summary>
        /// Returns false when the default coproduct component check fails or any production order
        /// Add returns non-zero. Returns true when there is nothing to create.
        /// </summary>
        private static bool CreateCoproductProductionOrders(IManufacturingOrder udo)
        {
            if (!ValidateDefaultCoproductComponent())
            {
                // The status bar message is shown only over a UI connection; other connections
                // just get false.
                if (ConnectionHolder.ConType == ConnectionType.UI)
                {
                    ConnectionHolder.Application.StatusBar.SetSystemMessage(
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_OrderRecommendation_DummyItemForCoproductBasedProductionOrderIsInvalid"),
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }

                return false;
            }

            if (udo.Coproducts.Count == 0)
            {
                return true;
            }

            // A single coproduct line with no item code is the empty placeholder line, so it
            // counts as having no coproducts.
            if (udo.Coproducts.Count == 1 && string.IsNullOrEmpty(udo.Coproducts.U_ItemCode))
            {
                return true;
            }

            for (int i = 0; i < udo.Coproducts.Count; i++)
            {
                udo.Coproducts.SetCurrentLine(i);

                // The conditions short-circuit, so a production order is converted and added only
                // for lines with an item code for which GetItemStockType returns true. The first
                // failure returns immediately.
                if (!string.IsNullOrEmpty(udo.Coproducts.U_ItemCode) &&
                    ItemUtils.GetItemStockType(string.Empty, udo.Coproducts.U_ItemCode) &&
                    ConvertToProductionOrder(udo).Add() != 0)
                {
                    return false;
                }
            }

            // Resets the current coproduct line to 0 so later reads of udo.Coproducts start from
            // the first line again.
            udo.Coproducts.SetCurrentLine(0);
            return true;
        }
    }
}
