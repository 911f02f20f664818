using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IBillOfMaterialItems
    {
        double U_Factor { get; set; }
        double U_ScrapPercentage { get; set; }
    }

    public partial interface IBillOfMaterialCoProducts
    {
        double U_Factor { get; set; }
        string U_FactorDescription { get; set; }
        string U_Project { get; set; }
    }

    public partial interface IBillOfMaterialScraps
    {
        double U_Factor { get; set; }
        ScrapType U_Type { get; set; }
        string U_Remarks { get; set; }
    }

    public partial interface IBillOfMaterialRoutingOperationInputOutputProperties
    {
        string U_BomCode { get; set; }
        string U_RevCode { get; set; }
        string U_OprCode { get; set; }
        ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
    }

    public partial class BillOfMaterialItems
    {
        public double U_Factor { get { return Get<double>(); } set { Set(value); } }
        public double U_ScrapPercentage { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public double U_Factor { get { return Get<double>(); } set { Set(value); } }
        public string U_FactorDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        public double U_Factor { get { return Get<double>(); } set { Set(value); } }
        public ScrapType U_Type { get { return Get<ScrapType>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutputProperties
    {
        public string U_BomCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
    }
}
