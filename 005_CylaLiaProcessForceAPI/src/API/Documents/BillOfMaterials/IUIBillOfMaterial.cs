using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>A bill of materials bound to its screen.</summary>
    public partial interface IUIBillOfMaterial : IBillOfMaterial, UIUDOBean
    {
        /// <summary>Writes the whole bill of materials to the form, its combo boxes left as they are.</summary>
        void LoadToFormWithourRefreshingComboBoxes(Form form);

        /// <summary>Writes only the parts named ("header", "Items", "CoProducts", "Scraps", "Phantoms") to the form.</summary>
        void LoadToFormWithoutUIOperations(Form form, params string[] parts);
    }
}
