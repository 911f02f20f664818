/*
 * Binds a form ID to its XML layout and licence flags through the LoadForm attribute, in the same
 * shape as the classification form, and leaves the loaded form unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup
{
    [LoadForm("DORBEFEN_ItemClasGrp", @"UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", new[] { "DORBEFEN_31" }, RequiredLicenceType.ADVANCED_PLANNING | RequiredLicenceType.PREMIUM, RequiredLicenceType.PF)]
    internal class ItemClassificationGroupForm : AbstractFormInitializer
    {
        public ItemClassificationGroupForm(Application appl) : base(appl)
        {

        }
        // Empty, so the form keeps its layout exactly as loaded.
        public override void InitializeForm(Form form)
        {
        }
    }
}
