namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrderRoutingOperations
    {
        /// <summary>The name of the operation (its code's name in the operations master data).</summary>
        string OperationName { get; }
    }

    public partial class ManufacturingOrderRoutingOperations
    {
        public string OperationName { get { return Tools.ItemUtils.Technology.GetOperationName(MasterBean.Token, U_OprCode); } }
    }
}
