/*
 * Registers the item text group form. Its layout, menu and licence types come from the attribute,
 * and InitializeForm leaves the loaded form unchanged. The nested Controls, DataSources and
 * ChooseFromLists classes hold no members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;

    /// <summary>
    /// Binds form type DORBEFEN_ItemTxtGrp to its XML layout and menu DORBEFEN_40 under the
    /// CostAccounting and DataImporter licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemTxtGrp", "UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, RequiredLicenceType.CostAccounting, RequiredLicenceType.DataImporter)]
    internal class ItemTextGroupForm : AbstractFormInitializer
    {
        public ItemTextGroupForm(Application application) : base(application)
        {
        }

        // The body is empty, so the form keeps exactly the items and values that its XML layout
        // defines.
        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        // Holds empty nested classes for data tables, database-bound data sources and user data
        // sources.
        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class DataTables
            {
                public DataTables()
                {
                }
            }

            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
