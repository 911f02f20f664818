using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using RequiredLicenceType = CylaLia.Core.Unity.LicenceKeys.RequiredLicenceType;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Opened from menu DORBEFEN_31 under the GUIFramework core; the form type and XML path must match
    /// the layout file.
    /// </summary>
    [LoadForm(formType: "DORBEFEN_ItemClasGrp", xmlPath: @"UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", menuIds: new[] { "DORBEFEN_31" }, requiredCores: RequiredLicenceType.GUIFramework)]
    class ItemClassificationGroupForm : AbstractFormInitializer
    {
        public ItemClassificationGroupForm(SAPbouiCOM.Application appl) : base(appl) { }
        // Left empty because the XML layout already holds the complete form definition.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

    }
}
