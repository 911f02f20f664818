/*
 * Links the item group group screen to its layout file and leaves the form exactly as that layout
 * defines it, since InitializeForm makes no change. The nested classes for controls, the three
 * kinds of data source and choose-from lists each have only an empty constructor. They share no
 * state and need no call order.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    /// <summary>
    /// Binds this initializer to the screen layout file and form type "DORBEFEN_38", under the same
    /// Hana or CE licence types as the item group form.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.Hana, RequiredLicenceType.CE)]
    [Log(AttributeExclude=true)]
    internal class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(Application application) : base(application)
        {
        }

        // The method makes no change to the form, so there is no freeze and unfreeze pair to keep
        // balanced here.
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

        // Holds no choose-from-list definitions, and constructing it has no effect.
        [Log(AttributeExclude=true)]
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
