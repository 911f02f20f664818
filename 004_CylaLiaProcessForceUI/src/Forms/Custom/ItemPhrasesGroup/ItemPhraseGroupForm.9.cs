/*
 * Declares an SAPbouiCOM form initializer that LoadForm ties to the ID "DORBEFEN_ItemPhGrp", an
 * XML layout path written with backslashes, a one-entry string array and two licence types;
 * InitializeForm only calls the base implementation.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.ProcessForce.API.RequiredLicenceType;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    [LoadForm("DORBEFEN_ItemPhGrp", "UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.ItemDetails, RequiredLicenceType.WorkInProcess)]
    internal class ItemPhraseGroupForm:AbstractFormInitializer
    {
        public ItemPhraseGroupForm(SAPbouiCOM.Application appl) :base(appl){ }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            base.InitializeForm(form);
        }        
    }
}
