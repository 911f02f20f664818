/*
 * Fetches cost recordsets for an item, a coproduct or scrap. Each helper builds a fresh
 * CostedBillOfMaterialsQueries and forwards its arguments with an empty string placed first. The
 * helpers are static, share no state and need no call order.
 */
using CylaLia.ProcessForce.API.Queries.CostedBillOfMaterials;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        /// <summary>
        /// Revision comes last here, while the coproduct and scrap helpers take it second, so
        /// callers must match each parameter order.
        /// </summary>
        private static CTRecordset GetItemCostingDb(string itemCode, string costCategory, string whsCode, string revision)
        {
            var costedBillOfMaterialsQueries = new CostedBillOfMaterialsQueries();//API
            return costedBillOfMaterialsQueries.GetItemCost(string.Empty, itemCode, costCategory, whsCode, revision);
        }

        private static CTRecordset GetCoproductCostingDb(string itemCode, string revisionCode, string costCategory, string whsCode)
        {
            var costedBillOfMaterialsQueries = new CostedBillOfMaterialsQueries();//API
            return costedBillOfMaterialsQueries.GetCoproductCost(string.Empty, itemCode, revisionCode, costCategory, whsCode);
        }

        private static CTRecordset GetScrapCostingDb(string itemCode, string revisionCode, string costCategory, string whsCode)
        {
            var costedBillOfMaterialsQueries = new CostedBillOfMaterialsQueries();//API
            return costedBillOfMaterialsQueries.GetScrapCost(string.Empty, itemCode, revisionCode, costCategory, whsCode);
        }
    }
}
