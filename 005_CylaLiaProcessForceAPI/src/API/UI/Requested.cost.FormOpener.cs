using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Finds the record with the key given on a screen already open (the object type does not change how).</summary>
        public static Form OpenMasterDataForm(Form form, object key, ObjectTypes objectType)
        {
            return OpenMasterDataForm(form, key);
        }
    }
}
