namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.Core;

    using SAPbouiCOM;

    /// <summary>
    /// Opens from DORBEFEN_38 and requires both the ProcessForce and Base licences. The form type ID
    /// must stay unique among the forms that get loaded.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new[] { "DORBEFEN_38" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    internal class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(Application application)
        : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Only the base setup runs here. Any additions go after this call, once the base
            // initialization has finished.
            base.InitializeForm(form);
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
