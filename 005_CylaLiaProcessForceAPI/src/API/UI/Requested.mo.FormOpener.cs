using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the client's item master data on the item given.</summary>
        public static Form OpanItemMasterData(string itemCode)
        {
            return ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, string.Empty, itemCode);
        }
    }
}
