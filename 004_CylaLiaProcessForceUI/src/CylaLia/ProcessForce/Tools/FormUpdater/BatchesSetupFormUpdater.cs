/*
 * Implements IFormUpdater by passing the form and its type string, with one fixed XML path, to the
 * shared engine's UpdateForm.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater
{
    internal class BatchesSetupFormUpdater : IFormUpdater
    {
        public bool UpdateForm(Form form, string formTypeEx)
        {
            // The engine's boolean comes back unchanged.
            return Engine.FormUpdater.UpdateForm(form, formTypeEx, "UI/Forms/SAP/BatchesSetup/BatchesSetupForm.xml");

        }
    }
}
