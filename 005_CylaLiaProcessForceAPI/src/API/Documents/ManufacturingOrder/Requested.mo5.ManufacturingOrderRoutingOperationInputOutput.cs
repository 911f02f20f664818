using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrderRoutingOperationInputOutput
    {
        /// <summary>Whether the component counts in the operation's time calculation (DORBEFEN_MOR14.U_InTimeCalc).</summary>
        YesNoType U_InTimeCalc { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationInputOutput
    {
        public YesNoType U_InTimeCalc { get { return Get<YesNoType>(); } set { Set(value); } }
    }
}
