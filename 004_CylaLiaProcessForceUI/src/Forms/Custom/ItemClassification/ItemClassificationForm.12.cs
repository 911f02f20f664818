using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    /// <summary>
    /// Classification form under form type "DORBEFEN_32", gated on the Manufacturing and ProFormaB
    /// licences.
    /// </summary>
    [LoadForm(@"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", new string[] { "DORBEFEN_32" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ProFormaB)]
    class ItemClassificationForm : AbstractFormInitializer
    {
        public ItemClassificationForm(Application appl) : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
