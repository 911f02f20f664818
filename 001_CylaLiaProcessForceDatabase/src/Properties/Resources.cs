namespace CylaLia.ProcessForce.Database.Properties
{
    /// <summary>
    /// 001's resources that its upgrade actions read, which the first commit does not hold: the
    /// code of the error each action adds just before it registers the resource.
    /// </summary>
    internal static class Resources
    {
        internal const string ErrorWhileupdatingCycleCapacity_Code = "29000010";
        internal const string SetDefaultPriorityValueOnManufacturingOrder_ErrorWhileupdatingManufacturingOrderPriority_Code = "29000011";
        internal const string SetNumberOfResourcesTo1_On_Resource_Bom_MOR_ErrorWhileupdatingNumberOfResource_Code = "29000012";
    }
}
