namespace CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments
{
    partial class RevisionCodeOnSAPDocumentsEventHandler
    {
        // The data selector type under which the revision chooser returns its choice
        // (OnDataSelectionAfter).
        private const string Revision_CFL = "Revision_CFL";
    }
}
