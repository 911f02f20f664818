namespace CylaLia.ProcessForce.API.UI
{
    // Written from its caller, the additional batch details screen's right click (AdditionalBatchDetailsContextMenueEventHandler),
    // whose "btrep" entry opens the client's batch number transactions report on the batch. The add-on reaches that
    // report through its selection screen (form type 46, hidden by the add-on's handler of it when HideSelection is set),
    // but the client's menu entry of that screen and the UIDs of its item and batch fields are in no file of the
    // repository: the call refuses with that reason.
    public static partial class FormOpener
    {
        public static void OpenBatchNumberTransactionReport(string itemCode, string distNumber)
        {
            throw new System.NotSupportedException("The menu entry and the fields of the client's batch number transactions report are in no file of the repository.");
        }
    }
}
