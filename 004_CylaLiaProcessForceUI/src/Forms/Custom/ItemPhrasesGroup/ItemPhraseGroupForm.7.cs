/*
 * Binds the item phrase group form to its layout file and licences; the constructor only forwards
 * the application to the base, and InitializeForm is empty.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Client;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Actions;
using CylaLia.ProcessForce.UI.Services;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The layout path uses backslashes, escaped as \\ in this regular string literal.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", "UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl) : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
