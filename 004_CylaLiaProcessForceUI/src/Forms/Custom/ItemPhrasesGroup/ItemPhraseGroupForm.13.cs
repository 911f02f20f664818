using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
    using RequiredLicenceType = CylaLia.Core.License.RequiredLicenceType;

    /// <summary>
    /// Unlike the others, the path uses backslashes; the type id and menu "DORBEFEN_36" tie this form
    /// in under ProcessForce and SDKCore.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", "UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new[] { "DORBEFEN_36" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.SDKCore)]
    class ItemPhraseGroupForm : Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl) : base(appl)
        {
         
        }

        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }
    }
}
