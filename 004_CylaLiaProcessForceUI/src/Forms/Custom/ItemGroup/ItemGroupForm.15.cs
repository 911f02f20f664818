namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.Core;

    using SAPbouiCOM;

    /// <summary>
    /// Opens from DORBEFEN_37 and requires both the ProcessForce and Base licences. The form type ID
    /// must match the one declared in the layout file.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new[] { "DORBEFEN_37" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    internal partial class ItemGroupForm : AbstractFormInitializer
    {
        public ItemGroupForm(Application application)
        : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Only the base setup runs here. Extra control handling belongs after this call, so
            // the controls already exist when it runs.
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
