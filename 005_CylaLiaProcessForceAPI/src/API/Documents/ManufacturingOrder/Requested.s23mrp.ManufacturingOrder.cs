using SAPbobsCOM;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        string U_Remarks { get; set; }
    }

    public partial class ManufacturingOrder
    {
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Where the order came from, as the production orders converted from it are to carry it (the
        /// order recommendation sets MRP); not a field of the order's table.
        /// </summary>
        public BoProductionOrderOriginEnum ProductionOrderOriginType { get; set; }
    }
}
