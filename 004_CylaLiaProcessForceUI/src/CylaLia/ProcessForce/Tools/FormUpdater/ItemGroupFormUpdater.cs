/*
 * Implements IFormUpdater through the engine's UpdateFormEx, which takes a fixed XML path plus an
 * extra fixed key string.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater
{
    internal class ItemGroupFormUpdater : IFormUpdater
    {
        public bool UpdateForm(Form form, string formTypeEx)
        {
            // The boolean result passes through unchanged.
            return Engine.FormUpdater.UpdateFormEx(form, formTypeEx, "UI/Forms/SAP/ItemGroup/DORBEFEN_ItemGroup.xml", "ItmGroup");
        }
    }
}
