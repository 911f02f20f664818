namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    partial class QualityControlTestPoolContextMenuInitializer
    {
        // The entries' UIDs, as the pool's context menu handler tells them apart.
        private const string BatchReport = "DORBEFEN_QCTBatchRpt";
        private const string OpeningAndClosingRemarks = "DORBEFEN_OpClRemarks";
    }
}
