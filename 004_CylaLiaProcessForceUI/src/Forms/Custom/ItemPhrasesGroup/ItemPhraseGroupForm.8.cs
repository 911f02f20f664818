/*
 * Declares the item phrase group screen as a bare form initializer: an attribute binding, a
 * constructor and an empty InitializeForm, with SAPbouiCOM reached through a lowercase alias.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Base.Forms;
using sapbouiCOM = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The path is a verbatim string, so its backslashes stay literal and are not read as escapes.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.BasicLicense, RequiredLicenceType.ProcessForce)]
   internal class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(sapbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(sapbouiCOM.Form form)
        {
        }
    }
}
