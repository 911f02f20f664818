/*
 * Passes the GoodsReceiptPo form and its type string to the shared engine with its own XML layout
 * path, apart from the goods receipt one, returning the engine's result.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater
{
    class GoodsReceiptPoFormUpdater : IFormUpdater
    {
        public bool UpdateForm(SAPbouiCOM.Form form, string formTypeEx)
        {
            return Engine.FormUpdater.UpdateForm(form, formTypeEx, @"UI/Forms/SAP/GoodsReceiptPo/DORBEFEN_GoodsReceiptPoForm.xml");
        }
    }
}
