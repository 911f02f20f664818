using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyDataEventHandler
    {
        /// <summary>The bill of materials a Before phase builds from the form, kept for its After phase.</summary>
        private IBillOfMaterial udo;
    }
}
