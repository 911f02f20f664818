/*
 * Follows the same pattern as ItemGroupForm: the LoadForm attribute carries the form type, layout
 * path, menu entry and required licences, and the class adds no behaviour beyond passing the
 * Application to its base. The nested Controls, DataSources and ChooseFromLists classes declare no
 * names.
 */
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Menus;
using CylaLia.ProcessForce.UI.Menus.Custom;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.LicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    /// <summary>
    /// Ties form type "DORBEFEN_ItemGrpGrp" to its layout file and menu entry "DORBEFEN_38", with the
    /// licences it requires.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", @"UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new [] { "DORBEFEN_38" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Service)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {
        // Forwards the Application to AbstractFormInitializer; this class holds no fields.
        public ItemGroupGroupForm(Application application) : base(application)
        { }

        // Nothing runs here for the form passed in.
        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        // Its sub-classes split data source names into data tables, database-bound sources and
        // user-defined sources, and each of them is empty.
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
