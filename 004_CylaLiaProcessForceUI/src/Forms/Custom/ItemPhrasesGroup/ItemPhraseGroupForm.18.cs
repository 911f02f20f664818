/*
 * LoadForm supplies the DORBEFEN_ItemPhGrp identifier, a verbatim-string layout path with
 * backslashes, DORBEFEN_36 and two licence types. The constructor passes appl to the base class,
 * and InitializeForm runs no code.
 */
using CylaLia.Core.UI.WindowsForm;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.TreeNode;
using CylaLia.ProcessForce.API.Core;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new[] { "DORBEFEN_36" }, Models.RequiredLicenceType.Standard, Models.RequiredLicenceType.Small)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {

        }
    }
}
