/*
 * Ties screen DORBEFEN_ItemClasGrp to its XML layout through the LoadForm attribute;
 * InitializeForm does nothing, so the form shows only what the layout defines.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Screen DORBEFEN_ItemClasGrp extends DORBEFEN_31 and needs a Standard or Developer licence.
    /// </summary>
    [LoadForm("DORBEFEN_ItemClasGrp", "UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_31", RequiredLicenceType.Standard, RequiredLicenceType.Developer)]
    class ItemClassificationGroupForm : AbstractFormInitializer
    {
        /// <summary>
        /// Passes the application to the base class; this class keeps no state of its own.
        /// </summary>
        public ItemClassificationGroupForm(Application appl) : base(appl) { }

        /// <summary>
        /// Empty body: after loading, no item, caption or title is changed.
        /// </summary>
        public override void InitializeForm(Form form)
        {
        }
    }
}
