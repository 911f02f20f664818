using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Forms;

using CylaLia.Core.DI.Database;

using CylaLia.Core.Translations;

using SAPbouiCOM;

using CylaLia.ProcessForce.Definitions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup

{
    /// <summary>
    /// Ties form type DORBEFEN_ItemClasGrp to its XML layout and to the MRP and UPN licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemClasGrp", @"UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", new string[] { "DORBEFEN_31" }, CylaLia.Core.RequiredLicenceType.MRP, CylaLia.Core.RequiredLicenceType.UPN)]

    class ItemClassificationGroupForm : AbstractFormInitializer

    {

        public ItemClassificationGroupForm(Application appl) : base(appl)

        {

        }

        // Left empty on purpose, because the XML layout needs no setup in code.
        public override void InitializeForm(Form form)

        {

        }

    }

}
