/*
 * Passes the goods receipt form and its type string to the shared engine with one fixed XML layout
 * path, returning the engine's result unchanged.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater
{
    class GoodsReceiptFormUpdater : IFormUpdater
    {
        public bool UpdateForm(SAPbouiCOM.Form form, string formTypeEx)
        {
            return Engine.FormUpdater.UpdateForm(form, formTypeEx, @"UI/Forms/SAP/GoodsReceipt/DORBEFEN_GoodsReceiptForm.xml");
        }
    }
}
