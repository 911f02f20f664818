// The product's own form opener (see FormOpener.cs), written from its callers in this repo.
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the screen of the menu entry, empty (as OpenMasterDataForm(menuUid)).</summary>
        public static Form OpenFormByMenuUID(string menuUid)
        {
            return OpenMasterDataForm(menuUid);
        }
    }
}
