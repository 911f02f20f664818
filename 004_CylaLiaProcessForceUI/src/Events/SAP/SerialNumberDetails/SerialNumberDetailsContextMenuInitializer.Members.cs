namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    partial class SerialNumberDetailsContextMenuInitializer
    {
        // The menu entries that SerialNumberDetailsContextMenuEventHandler answers (it matches their beginnings). The create
        // entry names the serial's row (1, the screen shows one serial) after its last '|', where the QC tools read the row.
        private const string CreateQualityControlTestMenuUID = "DORBEFEN_CreateQualityControlTest|1";
        private const string OpenExsitingQualityControlTestMenuUID = "DORBEFEN_OpenExsitingQualityControlTest";
    }
}
