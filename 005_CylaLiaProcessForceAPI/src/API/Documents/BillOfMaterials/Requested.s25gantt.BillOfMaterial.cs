using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    // The fields of the resource lines' properties (DORBEFEN_BOM17, as 001 declares them) that the
    // scheduling board's save copies onto a manufacturing order's resource line it adds.
    public partial interface IBillOfMaterialRoutingOperationResourceProperties
    {
        ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_Remarks { get; set; }
    }

    public partial class BillOfMaterialRoutingOperationResourceProperties
    {
        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
