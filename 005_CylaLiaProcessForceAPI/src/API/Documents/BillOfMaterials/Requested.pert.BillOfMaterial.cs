namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial class BillOfMaterial
    {
        /// <summary>The routing (U_RtgCode) whose operations the bill of materials is looked at through.</summary>
        public string SelectedRouting { get; set; }
    }
}
