using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data
{
    /// <summary>The keys (Code) of the master data a costed tree row names: its bill of materials, routing, operation or resource; empty when there is none.</summary>
    public static class BillOfMaterialsExtractor
    {
        public static string GetCode(string token, string itemCode, string revisionCode)
        {
            return CostedBillOfMaterialsDataManager.GetSelectedBillOfMaterialsCode(token, itemCode, revisionCode);
        }

        public static string GetRoutingCode(string token, string routingCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORTG", "Code", "U_RtgCode", routingCode) ?? string.Empty;
        }

        public static string GetOperationCode(string token, string operationCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OOPR", "Code", "U_OprCode", operationCode) ?? string.Empty;
        }

        public static string GetResourceCode(string token, string resourceCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORSC", "Code", "U_RscCode", resourceCode) ?? string.Empty;
        }
    }
}
