namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeQuantityRegistration.ManufacturingTimeQuantityRegistration
{
    public partial class ManufacturingTimeQuantityRegistrationEventHandler
    {
        /// <summary>The quantity line whose reason choose-from-list is open: the chosen reason is written into this row.</summary>
        private int reasonScrapLineRowNumber;
    }
}
