namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler
    {
        /// <summary>Set when the form's OK/Add/Update button is clicked; while set, the parent order selector does not open.</summary>
        private bool updateClickAfterParentCflGuard;
    }
}
