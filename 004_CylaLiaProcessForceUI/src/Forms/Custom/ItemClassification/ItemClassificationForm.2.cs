using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Forms;

using CylaLia.Core.DI.Database;

using CylaLia.Core.Translations;

using SAPbouiCOM;

using CylaLia.ProcessForce.Definitions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification

{
    /// <summary>
    /// Ties form type DORBEFEN_ItemClass to its XML layout and to the MRP and UPN licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemClass", @"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", new string[] { "DORBEFEN_32" }, CylaLia.Core.RequiredLicenceType.MRP, CylaLia.Core.RequiredLicenceType.UPN)]

    class ItemClassificationForm : AbstractFormInitializer

    {

        public ItemClassificationForm(Application appl) : base(appl)

        {

        }

        // Left empty on purpose, because the XML layout fully defines this form.
        public override void InitializeForm(Form form)

        {

        }

    }

}
