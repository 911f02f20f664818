/*
 * Links the item phrase group form to its layout through LoadForm and otherwise only forwards the
 * Application to AbstractFormInitializer.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce;
using SAPbouiCOM;
using System.Linq;
using CylaLia.ProcessForce.API.Native;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The layout path is a verbatim string with backslash separators, whereas the sibling forms
    /// use forward slashes.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new [] { "DORBEFEN_36" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Any)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {

        public ItemPhraseGroupForm(SAPbouiCOM.Application appl) 
            :base (appl)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

    }
}
