using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{

    /// <summary>
    /// This path uses backslashes while other forms use forward slashes; both must resolve to the
    /// layout file under form type "DORBEFEN_36".
    /// </summary>
    [LoadForm(@"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ProFormaB)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl) : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
        }


    }
}
