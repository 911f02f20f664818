using CylaLia.ProcessForce.API.Documents.Operation;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    internal partial class OperationDataEventHandler
    {
        // The operation read from the form before an update, for the update's after step (the
        // handler's comments name it "the udo field").
        private IOperation udo;

        // The form the after-update step reloads.
        private Form frm;
    }
}
