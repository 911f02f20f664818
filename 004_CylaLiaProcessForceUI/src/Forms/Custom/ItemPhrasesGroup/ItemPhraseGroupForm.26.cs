using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// This path uses backslashes, unlike the other screens. Form type DORBEFEN_36 requires the same
    /// licences as the phrases screen.
    /// </summary>
    [LoadForm("UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml"
        , new string[] { "DORBEFEN_36" }, RequiredLicenceType.ProductionPlanning, RequiredLicenceType.ItemCostingAndDirectManagement)]
    internal class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
