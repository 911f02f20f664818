namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestEventHandler
    {
        // Set by the validate-before handler (QualityControlTestEventHandler.4.2) and read by its
        // validate-after handler for the same event.
        private bool itemChanged;
    }
}
