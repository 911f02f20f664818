/*
 * When a form of type 943 closes, the form its UID maps to in
 * EmployeeMasterDataForm.EmployeeBranchesFormBindings is closed too. Forms with no entry are
 * ignored.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Branches
{
    using Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;

    [EnableEvent("943")]
    class BranchesEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            // Any exception from the lookup or from Close is caught and discarded, so the close
            // event always finishes without an error.
            try
            {
                if (Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(FormUID))
                {
                    form = ConnectionHolder.Application.Forms.Item(Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeBranchesFormBindings[FormUID]);
                    if (form != null)
                    {
                        form.Close();
                    }
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches on the string FormTypeEx rather than the numeric FormType.
            return itemEvent.FormTypeEx == "943";
        }
    }
}
