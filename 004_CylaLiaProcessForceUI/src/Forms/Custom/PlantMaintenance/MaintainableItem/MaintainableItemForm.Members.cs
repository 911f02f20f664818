namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem
{
    partial class MaintainableItemForm
    {
        /// <summary>
        /// True while the screen's attachment file dialog is open (its handlers set and read it),
        /// as the other screens with attachments hold it.
        /// </summary>
        internal static bool IsFileDialogDisplayed;
    }
}
