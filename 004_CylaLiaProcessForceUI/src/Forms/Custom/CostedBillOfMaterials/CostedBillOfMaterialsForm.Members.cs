using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsForm
    {
        /// <summary>The bill of materials the next costed BOM screen shows: its opener sets it before it loads the
        /// screen, which keeps it for the new form (under the form's UniqueID).</summary>
        public static IBillOfMaterial billOfMaterialsUdo;

        private string itemUnitOfMeasureQuery;
    }
}
