namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// This path uses backslashes, unlike the other forms; the form type and menu DORBEFEN_36 must
    /// stay unique among registered forms.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(formType: "DORBEFEN_ItemPhGrp", xmlFile: @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", menuPositions: new[] { "DORBEFEN_36" }, license: RequiredLicenceType.Professional)]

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
