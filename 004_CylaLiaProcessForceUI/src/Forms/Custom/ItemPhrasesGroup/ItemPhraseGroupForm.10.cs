using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Menus;
using CylaLia.ProcessForce.UI.Menus.Custom;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using SAPbobsCOM;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.LicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// Uses a backslash path where the other forms use forward slashes; form type
    /// "DORBEFEN_ItemPhGrp", menu entry "DORBEFEN_36".
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new [] { "DORBEFEN_36" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Service)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl)
            : base(appl)
        { }

        // No setup beyond the layout file is applied.
        public override void InitializeForm(Form form)
        {
        }
    }
}
