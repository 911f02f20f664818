namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>Direction of an MES inspection point (its U_DirectionType: I in, O out), as the maintainable item screen picks its points.</summary>
    public enum Directiontype
    {
        Input,
        Output,
    }
}
