/*
 * Ties the item classification form id to its XML layout and two licence types through the
 * attribute; the initializer itself adds no behaviour.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification

{
    [LoadForm("DORBEFEN_ItemClass", @"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", new[] { "DORBEFEN_32" }, RequiredLicenceType.Gold, RequiredLicenceType.Advanced)]
    class ItemClassificationForm : AbstractFormInitializer
    {
        public ItemClassificationForm(Application appl) : base(appl) { }

        // Runs after the form loads but leaves it as the XML defines it.
        public override void InitializeForm(Form form)
        {
        }
    }
}
