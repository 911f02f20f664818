/*
 * Registers the item classification group form through LoadForm with its XML layout, one string id
 * and the BusinessObject licence type. Its InitializeForm override does no work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassificationGroup
{
    [LoadForm(@"UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", new string[] { "DORBEFEN_31" }, RequiredLicenceType.BusinessObject)]
    class ItemClassificationGroupForm : AbstractFormInitializer
    {
        #region Implementation
        public ItemClassificationGroupForm(Application appl) : base(appl) { }

        public override void InitializeForm(Form form)
        {

        }
        #endregion
    }
}
