using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Classification group form under form type "DORBEFEN_31", gated on the Manufacturing and
    /// ProFormaB licences.
    /// </summary>
    [LoadForm(@"UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", new string[] { "DORBEFEN_31" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ProFormaB)]
    class ItemClassificationGroupForm : AbstractFormInitializer
    {
        public ItemClassificationGroupForm(Application appl) : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
