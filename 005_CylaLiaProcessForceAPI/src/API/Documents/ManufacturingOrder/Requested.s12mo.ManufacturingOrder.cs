using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrderRoutingOperationResources
    {
        // The resource line's class already holds it (U_HasCycles of DORBEFEN_MOR16).
        YesNoType U_HasCycles { get; set; }
    }
}
