/*
 * Binds the item classification group form id to its XML layout and two licence types via the
 * attribute, with a pass-through constructor and no post-load setup.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup
{
    [LoadForm("DORBEFEN_ItemClasGrp", @"UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", new[] { "DORBEFEN_31" }, RequiredLicenceType.Gold, RequiredLicenceType.Advanced)]
    class ItemClassificationGroupForm : AbstractFormInitializer
    {
        public ItemClassificationGroupForm(Application appl) : base(appl) { }

        // Empty body: the loaded layout is used unchanged.
        public override void InitializeForm(Form form)
        {
        }
    }
}
