/*
 * Forwards the form and its type to the engine's UpdateForm with a fixed XML path under the Global
 * folder.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater
{
    internal class SapBoDocumentFormUpdater : IFormUpdater
    {
        public bool UpdateForm(Form form, string formTypeEx)
        {
            return Engine.FormUpdater.UpdateForm(form, formTypeEx, "UI/Forms/Global/SapBoDocument/SapBoDocument.xml");
        }
    }
}
