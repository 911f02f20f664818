/*
 * Links the item group screen to its layout file and leaves the form as that layout defines it,
 * since InitializeForm changes nothing. The nested Controls, DataSources (with DataTables,
 * DbDataSources and UserDataSources) and ChooseFromLists classes have only empty constructors and
 * hold no state. Nothing here depends on call order.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    /// <summary>
    /// Binds this initializer to the screen layout file and form type "DORBEFEN_37"; the form is only
    /// set up when the Hana or CE licence type is present.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.Hana, RequiredLicenceType.CE)]
    [Log(AttributeExclude=true)]
    internal class ItemGroupForm : AbstractFormInitializer
    {
        public ItemGroupForm(Application application) : base(application)
        {
        }

        // The method is empty, so the form keeps the captions and values from its layout file.
        // PostSharp logging is turned off for this method.
        [Log(AttributeExclude=true)]
        public override void InitializeForm(Form form)
        {
        }

        [Log(AttributeExclude=true)]
        internal class Controls
        {
            public Controls()
            {
            }
        }

        // Groups the three data source kinds as nested classes, none of which has fields.
        [Log(AttributeExclude=true)]
        internal class DataSources
        {
            public DataSources()
            {
            }

            [Log(AttributeExclude=true)]
            internal class DataTables
            {
                public DataTables()
                {
                }
            }

            [Log(AttributeExclude=true)]
            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            [Log(AttributeExclude=true)]
            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        [Log(AttributeExclude=true)]
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
