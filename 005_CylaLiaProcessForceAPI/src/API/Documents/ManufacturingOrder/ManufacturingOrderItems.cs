using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrderItems
    {
        /// <summary>The line is a subcontract item (U_SubRecepitItem of DORBEFEN_MOR3).</summary>
        YesNoType U_SubRecepitItem { get; set; }
    }

    public partial class ManufacturingOrderItems
    {
        public YesNoType U_SubRecepitItem { get { return Get<YesNoType>(); } set { Set(value); } }
    }
}
