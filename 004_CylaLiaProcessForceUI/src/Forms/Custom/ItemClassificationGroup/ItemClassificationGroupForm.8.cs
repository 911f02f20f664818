/*
 * Declares a form initializer whose LoadForm attribute names an XML layout, one id string and two
 * licence types. The constructor hands the application to the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup
{
    [LoadForm(@"UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml",
      new string[] { "DORBEFEN_31" },
      RequiredLicenceType.Silver,
      RequiredLicenceType.Retail)]
    class ItemClassificationGroupForm : AbstractFormInitializer
    {
        public ItemClassificationGroupForm(Application appl) : base(appl) { }

        // Nothing happens here, so the form is left exactly as it was loaded.
        public override void InitializeForm(Form form)
        {
            
        }
    }
}
