/*
 * Sends the form through the engine's UpdateFormEx with its own XML path and the key "ItmMstData".
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater
{
    internal class ItemMasterDataFormUpdater : IFormUpdater
    {
        public bool UpdateForm(Form form, string formTypeEx)
        {
            // This overload takes a second string, which the plain UpdateForm calls in the other
            // updaters do not.
            return Engine.FormUpdater.UpdateFormEx(form, formTypeEx, "UI/Forms/SAP/ItemMasterData/DORBEFEN_ItemMasterDataForm.xml", "ItmMstData");
        }
    }
}
