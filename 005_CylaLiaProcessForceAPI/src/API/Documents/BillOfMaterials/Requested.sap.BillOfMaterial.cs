namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    // The yield percentages of the header and of the component, co-product and scrap lines (float fields
    // of 001's tables), as the update yield dialog reads and writes them.
    public partial class BillOfMaterial
    {
        public double U_Yield { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialItems
    {
        public double U_Yield { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public double U_Yield { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        public double U_Yield { get { return Get<double>(); } set { Set(value); } }
    }
}
