/*
 * Registers a screen through the LoadForm attribute, whose layout path here uses backslashes
 * instead of forward slashes. The class has only a constructor and an InitializeForm that just
 * calls the base.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;

    using SAPbouiCOM;

    [LoadForm("DORBEFEN_ItemPhGrp",
"UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml",
new string[] { "DORBEFEN_36" },
RequiredLicenceType.CorePP,
RequiredLicenceType.Standard)]
    internal class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl)
            : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }
    }
}
