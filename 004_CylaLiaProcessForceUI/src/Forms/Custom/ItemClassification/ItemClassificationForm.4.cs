using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using RequiredLicenceType = CylaLia.Core.Unity.LicenceKeys.RequiredLicenceType;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    /// <summary>
    /// Opened from menu DORBEFEN_32 and gated by the GUIFramework core; the XML layout defines the
    /// whole form.
    /// </summary>
    [LoadForm(formType: "DORBEFEN_ItemClass", xmlPath: @"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", menuIds: new[] { "DORBEFEN_32" }, requiredCores: RequiredLicenceType.GUIFramework)]
    class ItemClassificationForm : AbstractFormInitializer
    {
        public ItemClassificationForm(SAPbouiCOM.Application appl) : base(appl) { }
        // Left empty because the XML layout already sets up everything the form shows.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
