namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    partial class ComplaintContextMenuInitializer
    {
        // The menu entries' UIDs, as the complaint's context menu handler tells them apart.
        private const string AddActivity = "DORBEFEN_MORAddActVty";
        private const string ActivityReport = "DORBEFEN_MORActRpt";
        private const string CreateQualityControlTest = "DORBEFEN_CPL_CreateQCTest";
        private const string OpenQualityControlTest = "DORBEFEN_CPL_OpenQCTest";
        private const string OpeningAndClosingRemarks = "DORBEFEN_OpClRemarks";
        // The quality control submenu, under the UID (and caption) the manufacturing order's
        // context menu gives its own quality control submenu.
        private const string QCSubMenu = "DORBEFEN_SUBQC";
    }
}
