namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    partial class NcmrTransactionEventHandler
    {
        // Set while the display button opens an attachment, so the attachment matrix takes the
        // click it raises; other clicks on that matrix are stopped.
        private bool isDisplayAttachment;
    }
}
