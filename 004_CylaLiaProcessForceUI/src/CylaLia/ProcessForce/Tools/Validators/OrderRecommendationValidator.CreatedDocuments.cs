/*
 * Holds helpers for turning MRP order recommendations into coproduct production orders.
 * ValidateDefaultCoproductComponent checks that the configured default component item exists in
 * OITM with its inventory, sales, purchase and asset flags all off. ConvertToProductionOrder uses
 * that same item as the single backflushed component, both in a product tree it creates when the
 * coproduct has none and in a planned production order it returns unsaved. CreatedDocument is a
 * plain record, and CreatedRowNo is one static list shared by every use of the class.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.MRPOrderRecomendations;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Database.Forms.MRPForm;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.Validators
{
    internal partial class OrderRecommendationValidator
    {
        public static List<int> CreatedRowNo = new List<int>();

        internal class CreatedDocument
        {
            public string DocumentId { get; set; }
            public string DocumentType { get; set; }
            public string DocumentNo { get; set; }
            public string SeriesId { get; set; }
            public string BusinessPartnerCode { get; set; }

            /// <summary>
            /// Starting each field at an empty string means reading an unset field never yields
            /// null.
            /// </summary>
            public CreatedDocument()
            {
                DocumentId = "";
                DocumentType = "";
                DocumentNo = "";
                SeriesId = "";
                BusinessPartnerCode = "";
            }
        }

        private static bool ValidateDefaultCoproductComponent()
        {
            try
            {
                var qm = new QueryManager();
                // ContInvnt is read from the company settings table OADM; when it equals "N", the
                // EvalSystem requirement below is waived.
                var ContInvntItems = QueryManager.ExecuteSimpleQuery<string>("", "OADM", "ContInvnt");
                qm.SimpleTableName = "OITM";
                qm.SetSimpleResultFields(new[] { "InvntItem", "SellItem", "PrchseItem", "AssetItem", "EvalSystem" });
                qm.SetSimpleWhereFields(new[] { "ItemCode" });

                // Looks up the item named by GeneralSettings.MrpProductionOrderComponent; a
                // missing item makes validation return false instead of throwing.
                using (var rs = qm.ExecuteSimpleParameters("", new object[] { GeneralSettings.MrpProductionOrderComponent }))
                {
                    if (rs.RecordCount == 0)
                        return false;
                    // Passes only when all four flags are "N" and EvalSystem is "S" or ContInvnt
                    // is "N". For example, InvntItem "Y" fails at once whatever the other fields
                    // hold.
                    if (!((rs.Fields.Item("InvntItem").Value == "N") &&
                          (rs.Fields.Item("SellItem").Value == "N") &&
                          (rs.Fields.Item("PrchseItem").Value == "N") &&
                          (rs.Fields.Item("AssetItem").Value == "N") &&
                          ((rs.Fields.Item("EvalSystem").Value == "S") || (ContInvntItems == "N"))))
                        return false;
                }
            }
            catch (Exception e)
            {
                // Query errors are rethrown with context and the original as inner exception, so
                // callers get an exception rather than false.
                throw new Exception(string.Format("Default coproduct component validation failure: {0}",e.Message), e);
            }
            return true;
        }

        private static SAPbobsCOM.ProductionOrders ConvertToProductionOrder(IManufacturingOrder udo)
        {
            try
            {
                IProductTrees productTree = (IProductTrees)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oProductTrees);
                // A tree is only created when none exists under the coproduct code; an existing
                // tree is kept as it is, whatever its components.
                if (!productTree.GetByKey(udo.Coproducts.U_ItemCode))
                {
                    productTree.TreeCode = udo.Coproducts.U_ItemCode;
                    productTree.TreeType = BoItemTreeTypes.iProductionTree;
                    productTree.Quantity = 1;
                    productTree.Items.ItemCode = GeneralSettings.MrpProductionOrderComponent;
                    productTree.Items.Quantity = 1;
                    productTree.Items.Warehouse = udo.Coproducts.U_WhsCode;
                    productTree.Items.IssueMethod = BoIssueMethod.im_Backflush;
                    if (productTree.Add() != 0)
                        throw new Exception(string.Format("The Product Tree for {0} coproduct could not be created.", udo.Coproducts.U_ItemCode));
                }
            }
            catch (Exception e)
            {
                // A nonzero Add result and any COM error both end here, so the production order is
                // never built when the tree step fails.
                throw new Exception(string.Format("The Product Tree for {0} coproduct could not be created: {1}", udo.Coproducts.U_ItemCode, e.Message));
            }

            SAPbobsCOM.ProductionOrders newProductionOrder = (SAPbobsCOM.ProductionOrders)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oProductionOrders);
            newProductionOrder.ItemNo = udo.Coproducts.U_ItemCode;
            newProductionOrder.ProductionOrderType = BoProductionOrderTypeEnum.bopotStandard;
            newProductionOrder.ProductionOrderStatus = BoProductionOrderStatusEnum.boposPlanned;
            // The recommendation quantity is scaled by U_Result: U_Quantity 10 with U_Result 0.5
            // plans 5 units, and the component line below gets the same figure.
            newProductionOrder.PlannedQuantity = udo.U_Quantity * udo.Coproducts.U_Result;
            newProductionOrder.Warehouse = udo.Coproducts.U_WhsCode;
            newProductionOrder.Series = GeneralSettings.MrpProductionOrderCoproductSeries;
            newProductionOrder.DueDate = ConnectionHolder.GetCompanyDate();
            // Deletes from the last line backwards, so no lines the new object starts with remain
            // besides the single component line set below.
            for (int i = (newProductionOrder.Lines.Count - 1); i >= 0; i--)
                newProductionOrder.Lines.Delete();
            newProductionOrder.Lines.SetCurrentLine(0);
            newProductionOrder.Lines.ItemNo = GeneralSettings.MrpProductionOrderComponent;
            newProductionOrder.Lines.BaseQuantity = 1;
            newProductionOrder.Lines.PlannedQuantity = udo.U_Quantity * udo.Coproducts.U_Result;
            newProductionOrder.Lines.Warehouse = udo.Coproducts.U_WhsCode;
            newProductionOrder.Lines.ProductionOrderIssueType = BoIssueMethod.im_Backflush;
            // Add is not called on the order, so saving it is left to the caller.
            return newProductionOrder;
        }

        /// <summary>
        /// Builds a new list holding the same elements in the same order, so adding or removing
        /// entries in the result leaves the input list unchanged; an empty input gives an empty
        /// list.
        /// </summary>
        private static List<OrderData> CloneOrders(List<OrderData> orders)
        {
            var list = new List<OrderData>();
            foreach(OrderData order in orders)
            {
                list.Add(order);
            }
            return list;
        }
    }
}
