/*
 * Passes the general settings form to the shared engine with one fixed XML layout path and returns
 * the engine's result.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater
{
    class GeneralSettingsFormUpdater : IFormUpdater
    {
        public bool UpdateForm(Form form, string formTypeEx)
        {
            // Unlike the other updaters shown, this one calls UpdateFormEx, which also takes a
            // "Settings" argument.
            return Engine.FormUpdater.UpdateFormEx(form, formTypeEx, @"UI/Forms/SAP/GeneralSettings/DORBEFEN_GeneralSettingsForm.xml", "Settings");
        }
    }
}
