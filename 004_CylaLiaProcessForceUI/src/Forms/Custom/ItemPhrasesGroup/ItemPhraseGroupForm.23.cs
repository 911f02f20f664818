namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API;

    using SAPbouiCOM;

    using Application = SAPbouiCOM.Application;

    /// <summary>
    /// Registers form type "DORBEFEN_ItemPhGrp" under menu "DORBEFEN_36"; this path uses backslashes
    /// where the other forms use forward slashes.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml",
        new[] { "DORBEFEN_36" }, RequiredLicenceType.ProcessForceLite,
        RequiredLicenceType.ProcessForceAdvanced)]

    internal class ItemPhraseGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl)
            : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            // Allows find, add, OK and update modes, as on the other master-data forms.
            form.SupportedModes = (int)BoAutoFormMode.afm_Find | (int)BoAutoFormMode.afm_Add | (int)BoAutoFormMode.afm_Ok | (int)BoAutoFormMode.afm_Update;

            form.Visible = true;
            form.Freeze(false);
        }
    }
}
