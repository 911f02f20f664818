using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
  /// <summary>
  /// Registers the item phrases group form with its type ID, layout path, further ID and PF plus
  /// System licences.
  /// </summary>
  [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new[] { "DORBEFEN_36" },
    requiredLicenceTypes: new[] { RequiredLicenceType.PF, RequiredLicenceType.System })]
  internal class ItemPhraseGroupForm : AbstractFormInitializer
  {
    // The verbatim string keeps backslashes literal in the path.
    public ItemPhraseGroupForm(Application appl) : base(appl) { }

    public override void InitializeForm(Form form)
    {
    }
  }
}
