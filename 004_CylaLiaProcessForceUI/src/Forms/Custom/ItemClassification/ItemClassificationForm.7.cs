/*
 * Ties a form ID to an XML layout file and licence flags through the LoadForm attribute, and runs
 * no extra setup after the form loads.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    /// <summary>
    /// The first licence argument combines two flags into one value with a bitwise OR.
    /// </summary>
    [LoadForm("DORBEFEN_ItemClass", @"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", new[] { "DORBEFEN_32" }, RequiredLicenceType.ADVANCED_PLANNING | RequiredLicenceType.PREMIUM, RequiredLicenceType.PF)]
    internal class ItemClassificationForm : AbstractFormInitializer
    {
        public ItemClassificationForm(Application appl) : base(appl)
        {

        }
        public override void InitializeForm(Form form)
        {
        }
    }
}
