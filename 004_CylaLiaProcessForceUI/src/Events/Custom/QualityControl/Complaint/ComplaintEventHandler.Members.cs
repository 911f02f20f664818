namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    internal partial class ComplaintEventHandler
    {
        // Set by the attachment Display button just before its own click on the attachment matrix,
        // which OnItemPressedBefore lets through only then.
        private bool isDisplayAttachment;

        // The batch or serial line (from 1; 0: none) a pending data selector's choice goes to.
        private int dataSelectorRow;
    }
}
