namespace CylaLia.ProcessForce.API.Actions.CreateAdjustment
{
    /// <summary>Where the company sets its inventory G/L accounts (the DI API's BoGLMethods): by warehouse, item level or item group.</summary>
    public enum GLMethod
    {
        Warehouse,
        ItemLevel,
        ItemGroup
    }
}
