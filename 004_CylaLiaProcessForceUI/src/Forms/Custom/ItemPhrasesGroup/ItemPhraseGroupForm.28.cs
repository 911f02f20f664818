/*
 * Registers the item phrases group form through LoadForm with its XML layout, one string id and
 * the BusinessObject licence type. Its InitializeForm override does no work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    [LoadForm(@"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.BusinessObject)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {
        #region Implementation
        public ItemPhraseGroupForm(Application appl) : base(appl) { }

        public override void InitializeForm(Form form)
        {

        }
        #endregion
    }
}
