using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.API.Costing.Revaluators
{
    /// <summary>
    /// Rolls a new item cost over into the item's stock value: an inventory revaluation (price change)
    /// of the item to the new cost, in the warehouse when one is given (costs kept per warehouse),
    /// otherwise for the item. The revaluation is marked as created by the add-on (U_CreatedByPF "Y"),
    /// so the add-on's own revaluation handler passes it over.
    /// </summary>
    public class RollOverRevaluator
    {
        private readonly string token;
        private readonly string itemCode;
        private readonly double newCost;
        private readonly string warehouse;

        public RollOverRevaluator(string token, string itemCode, double newCost, string warehouse)
        {
            this.token = token;
            this.itemCode = itemCode;
            this.newCost = newCost;
            this.warehouse = warehouse;
        }

        public Result Revaluate()
        {
            var result = new Result();
            Company company = ConnectionHolder.GetCompany(token);
            var revaluation = (MaterialRevaluation)company.GetBusinessObject(BoObjectTypes.oMaterialRevaluation);
            revaluation.RevalType = "P";
            revaluation.UserFields.Fields.Item("U_CreatedByPF").Value = "Y";
            revaluation.Lines.ItemCode = itemCode;
            if (!string.IsNullOrEmpty(warehouse))
            {
                revaluation.Lines.WarehouseCode = warehouse;
            }
            revaluation.Lines.Price = newCost;
            if (revaluation.Add() != 0)
            {
                result.Register(company.GetLastErrorDescription());
            }
            return result;
        }
    }
}
