namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    // What the menu handler names and no file of the class declares: the form the before phase
    // records for the after phase, and the client's available-to-promise entry, which no file
    // names (so the "atp" flag is not set by this handler).
    partial class SalesOrderContextMenuEventHandler
    {
        private string formUid;

        private readonly string availableToPromiseMenuId = null;
    }
}
