namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IBillOfMaterial
    {
        string U_Description { get; set; }
        string U_InventoryUoM { get; set; }
        string U_OccrCode { get; set; }
        string U_Currency { get; set; }
        double U_Factor { get; set; }
    }

    public partial interface IBillOfMaterialItems
    {
        string U_InventoryUoM { get; set; }
    }

    public partial interface IBillOfMaterialCoProducts
    {
        string U_InventoryUoM { get; set; }
    }

    public partial interface IBillOfMaterialScraps
    {
        string U_InventoryUoM { get; set; }
    }

    public partial class BillOfMaterial
    {
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_InventoryUoM { get { return Get<string>(); } set { Set(value); } }
        public string U_OccrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Currency { get { return Get<string>(); } set { Set(value); } }
        public double U_Factor { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialItems
    {
        public string U_InventoryUoM { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public string U_InventoryUoM { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        public string U_InventoryUoM { get { return Get<string>(); } set { Set(value); } }
    }
}
