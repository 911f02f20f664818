/*
 * Registers the item phrase group form with the UI framework through LoadForm, giving its form
 * identifier, the path of its XML layout, one further identifier and the two required licence
 * types; InitializeForm only runs the base initialization and no control names are declared.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Table;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using FormFilter = CylaLia.Core.UI.FormFilter;
using Settings = CylaLia.Core.UI.Settings;
using Query = CylaLia.Core.DI.Database.Query;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new[] { "DORBEFEN_36" }, RequiredLicenceType.BillOfMaterials, RequiredLicenceType.ProcessForce)]
    internal class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl) : base(appl)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);

        }
    }
}
