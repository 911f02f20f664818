/*
 * Passes the delivery form and its type string to the shared engine with one fixed relative XML
 * layout path, returning the engine's result unchanged.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater
{
    internal class DeliveryFormUpdater : IFormUpdater
    {
        public bool UpdateForm(Form form, string formTypeEx)
        {
            return Engine.FormUpdater.UpdateForm(form, formTypeEx, @"UI/Forms/SAP/delivery/DORBEFEN_DeliveryForm.xml");
        }
    }
}
