/*
 * Registers the item text form. With its layout, menu and licence types set by the attribute, the
 * form opens as the XML defines it, because InitializeForm changes nothing. The nested classes
 * declare no members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;

    /// <summary>
    /// Binds form type DORBEFEN_IText to its XML layout and menu DORBEFEN_39 under the CostAccounting and
    /// DataImporter licence types.
    /// </summary>
    [LoadForm("DORBEFEN_IText", "UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new string[] { "DORBEFEN_39" }, RequiredLicenceType.CostAccounting, RequiredLicenceType.DataImporter)]
    internal class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(Application application) : base(application)
        {
        }

        // The body is empty, so nothing is set on the form beyond what the XML layout already
        // contains.
        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        // Groups empty holder classes for data tables, database-bound data sources and user data
        // sources, none of which declare members.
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
