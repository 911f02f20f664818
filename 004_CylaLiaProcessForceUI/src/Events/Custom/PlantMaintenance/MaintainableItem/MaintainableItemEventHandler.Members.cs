namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    internal partial class MaintainableItemEventHandler
    {
        // Set by the attachment Display button just before its own click on the attachment matrix,
        // which OnItemPressedBefore lets through only then.
        private bool isDisplayAttachment;
    }
}
