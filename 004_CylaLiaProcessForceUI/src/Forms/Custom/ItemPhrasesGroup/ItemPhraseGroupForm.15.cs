namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    using System.Runtime.CompilerServices;

    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.Core;

    using SAPbouiCOM;

    /// <summary>
    /// The layout path uses backslashes where the other forms use forward slashes; both resolve on
    /// Windows. Needs the ProcessForce and Base licences, and it opens from DORBEFEN_36.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", "UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new[] { "DORBEFEN_36" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    internal class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl)
        :base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Adds nothing to the base setup; the override marks where form-specific setup would
            // go.
            base.InitializeForm(form);
        }
    }
}
