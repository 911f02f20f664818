/*
 * Sets up the item group screen, form type DORBEFEN_37. When a form opens, a generic base form is
 * created over the item groups table with the group code as key and registered. An allocation
 * sub-form built on that same base form is then registered after it. The nested classes declare
 * nothing but empty constructors.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.MatrixManager;
    using CylaLia.Core.Support;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.Data.Tables;
    using CylaLia.ProcessForce.UI.ChooseFromLists.ItemGroup;
    using CylaLia.ProcessForce.Data.Constants.Tables;
    using CylaLia.ProcessForce.Data.Constants;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Interfaces;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.UDO;
    using CylaLia.Core.UI.LocalForms;
    using CylaLia.Core.Resource;

    /// <summary>
    /// Links this initializer to its XML layout and form type ID, and names two licence types: the
    /// UDO licence and the regular licence.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, Licence.RequiredLicenceType.UDO_LICENCE, Licence.RequiredLicenceType.REGULAR)]
    class ItemGroupForm : AbstractFormInitializer
    {
        public ItemGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Records are keyed on the group code, the table's own unique key.
            IGenericTemplateForm genericBaseForm = CreateGenericBaseForm(form, ItemGroups.TableName, TableKeyField: "U_GrpCode");
            AddForm(genericBaseForm);
            // The allocation form is given the base form created above, so it can only be built
            // once that object exists.
            AddForm(new AllocationForm(form, genericBaseForm));
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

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
