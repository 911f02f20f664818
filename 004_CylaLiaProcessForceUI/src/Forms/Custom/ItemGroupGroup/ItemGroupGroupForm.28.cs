using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    /// <summary>
    /// Item group group form under form type "DORBEFEN_38", with the same licence needs as the item
    /// group form.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ProFormaB)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {

        public ItemGroupGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {

        }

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
