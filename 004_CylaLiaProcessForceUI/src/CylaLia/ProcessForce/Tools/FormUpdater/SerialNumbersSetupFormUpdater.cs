/*
 * Implements IFormUpdater by passing the form, its type string and one fixed XML path to the
 * engine's UpdateForm.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater
{
    internal class SerialNumbersSetupFormUpdater : IFormUpdater
    {
        public bool UpdateForm(Form form, string formTypeEx)
        {
            // The caller gets the engine's result as is.
            return Engine.FormUpdater.UpdateForm(form, formTypeEx, "UI/Forms/SAP/SerialNumbersSetup/SerialNumbersSetupForm.xml");
        }
    }
}
