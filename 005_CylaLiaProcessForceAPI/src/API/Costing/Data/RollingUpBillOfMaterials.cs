namespace CylaLia.ProcessForce.API.Costing.Data
{
    /// <summary>A bill of materials a cost roll-up rolls up: its item and revision.</summary>
    public class RollingUpBillOfMaterials
    {
        public RollingUpBillOfMaterials(string itemCode, string revision)
        {
            ItemCode = itemCode;
            Revision = revision;
        }

        public string ItemCode { get; }

        public string Revision { get; }
    }
}
