namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestContextMenuInitializer
    {
        // The menu entries' UIDs, as the QC test's context menu handler tells them apart.
        private const string AddActivity = "DORBEFEN_MORAddActVty";
        private const string ActivityReport = "DORBEFEN_MORActRpt";
        private const string TransactionReport = "DORBEFEN_CQTMtRpt";
        private const string CloneMenu = "DORBEFEN_CQTCloneMenu";
        private const string CreateComplaint = "DORBEFEN_QC_CreateComplaint";
        private const string OpenComplaint = "DORBEFEN_QC_OpenComplaint";
        private const string OpeningAndClosingRemarks = "DORBEFEN_OpClRemarks";
        // The complaints submenu (its UID is also its caption), named as the other context
        // submenus are (DORBEFEN_SUB and what it holds); no handler compares it.
        private const string ComplaintsSubMenu = "DORBEFEN_SUBCPL";
    }
}
