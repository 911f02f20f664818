namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IBillOfMaterial
    {
        /// <summary>
        /// The quantity a resource of the routing operation (routing code, routing operation line)
        /// is costed for on the costed bill of materials screen.
        /// </summary>
        double GetCalculationQuantity(string routingCode, int routingOperationCode);
    }

    public partial class BillOfMaterial
    {
        /// <summary>
        /// The bill's quantity: the costed bill of materials screen recalculates the same expanded
        /// resource rows with U_Quantity when its costs are refreshed, so expanding a resource gives
        /// the same figures.
        /// </summary>
        public double GetCalculationQuantity(string routingCode, int routingOperationCode)
        {
            return U_Quantity;
        }
    }

    public partial interface IBillOfMaterialRoutingOperationResources
    {
        /// <summary>Whether the resource is the operation's default one (Y/N; field IsDefault of DORBEFEN_BOM16).</summary>
        string U_IsDefault { get; set; }
    }

    public partial class BillOfMaterialRoutingOperationResources
    {
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
    }
}
