using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    /// <summary>
    /// Screen DORBEFEN_ItemClass extends DORBEFEN_32 and needs a Standard or Developer licence.
    /// </summary>
    [LoadForm("DORBEFEN_ItemClass", "UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_32", RequiredLicenceType.Standard, RequiredLicenceType.Developer)]
    class ItemClassificationForm : AbstractFormInitializer
    {
        public ItemClassificationForm(Application appl) : base(appl) { }

        /// <summary>
        /// Nothing runs at open, so the form shows exactly what its layout file defines.
        /// </summary>
        public override void InitializeForm(Form form)
        {
        }
    }
}
