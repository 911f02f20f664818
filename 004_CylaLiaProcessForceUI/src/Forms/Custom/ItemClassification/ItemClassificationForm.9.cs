/*
 * Declares a form initializer whose LoadForm attribute ties it to an XML layout, one id string and
 * two licence types. The application is passed on to the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    [LoadForm(@"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml",
         new string[] { "DORBEFEN_32" },
         RequiredLicenceType.Silver,
         RequiredLicenceType.Retail)]
    class ItemClassificationForm : AbstractFormInitializer
    {
        public ItemClassificationForm(Application appl) : base(appl) { }

        // The body is empty, so initialization makes no changes to the form.
        public override void InitializeForm(Form form)
        {
            
        }
    }
}
