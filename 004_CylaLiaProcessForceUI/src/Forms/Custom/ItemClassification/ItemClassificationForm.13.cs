/*
 * Registers the item classification form through LoadForm with its XML layout, one string id and
 * the BusinessObject licence type. Its InitializeForm override does no work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    [LoadForm(@"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", new string[] { "DORBEFEN_32" }, RequiredLicenceType.BusinessObject)]
    class ItemClassificationForm : AbstractFormInitializer
    {
        #region Implementation
        public ItemClassificationForm(Application appl) : base(appl) { }

        public override void InitializeForm(Form form)
        {

        }
        #endregion
    }
}
