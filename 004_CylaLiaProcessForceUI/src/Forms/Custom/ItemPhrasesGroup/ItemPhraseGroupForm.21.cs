/*
 * Registers the phrase group screen's form type and XML layout through the attribute. The
 * constructor only forwards the application, and InitializeForm does nothing.
 */
using System.Linq;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.WPF;
using CylaLia.Core.UI.WPF.ChildForm;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{ 
    /// <summary>
    /// Ties this screen to the "DORBEFEN_36" entry for the All and CrossOver licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", "UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.All, RequiredLicenceType.CrossOver)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(SAPbouiCOM.Application appl) : base(appl) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }
    }
}
