using System.Collections.Generic;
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

    // The fields of the header and the lines (as 001 declares them) that the bill of materials screen reads and sets.
    public partial interface IBillOfMaterial
    {
        string U_YieldFormula { get; set; }
        string U_ItemFormula { get; set; }
        string U_ScrapFormula { get; set; }
        string U_CoproductFormula { get; set; }
        string U_Project { get; set; }
        string U_BpCode { get; set; }
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
    }

    public partial interface IBillOfMaterialItems
    {
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
        string U_Project { get; set; }
    }

    public partial interface IBillOfMaterialCoProducts
    {
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
    }

    public partial interface IBillOfMaterialScraps
    {
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
        string U_Project { get; set; }
    }

    public partial class BillOfMaterial
    {
        public string U_YieldFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_ScrapFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_CoproductFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_BpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialItems
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
    }

    // What a line shows besides its table's columns (not saved): the revision's name, and for a component
    // the item's name, procurement type and unit of measure and whether it has substitutes ("Y").
    public partial interface IBillOfMaterialPhantoms
    {
        string RevisionName { get; set; }
    }

    public partial class BillOfMaterialItems
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "RevisionName", "ItemName", "ItemType", "ItemUOM", "HasSubstitute" }; }
        }

        public string RevisionName { get { return Get<string>(); } set { Set(value); } }
        public string ItemName { get { return Get<string>(); } set { Set(value); } }
        public string ItemType { get { return Get<string>(); } set { Set(value); } }
        public string ItemUOM { get { return Get<string>(); } set { Set(value); } }
        public string HasSubstitute { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "RevisionName" }; }
        }

        public string RevisionName { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "RevisionName" }; }
        }

        public string RevisionName { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialPhantoms
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "RevisionName" }; }
        }

        public string RevisionName { get { return Get<string>(); } set { Set(value); } }
    }
}
