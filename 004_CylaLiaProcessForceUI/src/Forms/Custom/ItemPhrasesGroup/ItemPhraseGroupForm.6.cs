/*
 * Registers the item phrases group screen for menu DORBEFEN_36. InitializeForm has an empty body.
 */
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// A verbatim string, so the backslashes in the layout path stay literal, unlike the forward
    /// slashes the other forms use.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new string[]
    {
        "DORBEFEN_36"

    }, RequiredLicenceType.InProduction, RequiredLicenceType.Regular)]
    class ItemPhraseGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPhraseGroupForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
