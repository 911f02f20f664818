namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    partial class SerialNumberDetailsContextMenuInitializer
    {
        // The menu entries that SerialNumberDetailsContextMenuEventHandler answers (it matches these UIDs).
        private const string CreateQualityControlTestMenuUID = "DORBEFEN_CreateQualityControlTest";
        private const string OpenExsitingQualityControlTestMenuUID = "DORBEFEN_OpenExsitingQualityControlTest";
    }
}
