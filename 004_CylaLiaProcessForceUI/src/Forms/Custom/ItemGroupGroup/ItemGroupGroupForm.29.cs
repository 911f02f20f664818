/*
 * Registers the item group group form through LoadForm with its XML layout, one string id and the
 * BusinessObject licence type. InitializeForm does no work, and the nested Controls and
 * ChooseFromLists classes declare no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    [LoadForm("UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.BusinessObject)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {
        #region Implementation
        public ItemGroupGroupForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {

        }
        #endregion

        internal class Controls
        {
        }

        // DataSources is split into one nested class per kind of form data source: DataTables,
        // DbDataSources and UserDataSources. None of them declares members.
        internal class DataSources
        {
            internal class DataTables
            {
            }

            internal class DbDataSources
            {
            }

            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
