/*
 * Sets up the item group group screen, form type DORBEFEN_38, in the same way as the item group
 * screen. A generic base form over the item group groups table, keyed on the group code, is
 * registered first. An item-number variants sub-form that shares it follows. The nested holder
 * classes declare nothing but constructors.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.MatrixManager;
    using CylaLia.Core.Support;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.Data.Tables;
    using CylaLia.ProcessForce.UI.ChooseFromLists.ItemGroupGroup;
    using CylaLia.ProcessForce.Data.Constants.Tables;
    using CylaLia.ProcessForce.Data.Constants;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Interfaces;
    using CylaLia.Core.DI.Database;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.UDO;
    using CylaLia.Core.UI.LocalForms;
    using CylaLia.Core.Resource;

    /// <summary>
    /// Pairs the XML layout with form type DORBEFEN_38 and names the UDO and regular licence types.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, Licence.RequiredLicenceType.UDO_LICENCE, Licence.RequiredLicenceType.REGULAR)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // As on the item group screen, the key field is the group code, the table's own unique key.
            IGenericTemplateForm genericBaseForm = CreateGenericBaseForm(form, ItemGroupGroups.TableName, TableKeyField: "U_GrpCode");
            AddForm(genericBaseForm);
            // The variants sub-form is handed the base form created above together with
            // ItemIdSource.FromUDT1. This is the one step where the two group screens differ: the
            // item group screen adds an allocation form here instead.
            AddForm(new ItemNoVariantsForm(form, genericBaseForm, ItemIdSource.FromUDT1));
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
