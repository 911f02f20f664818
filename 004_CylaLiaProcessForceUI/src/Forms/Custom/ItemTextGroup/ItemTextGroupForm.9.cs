/*
 * Registers the item text group form through its LoadForm attribute. InitializeForm is empty and
 * every nested class has only an empty constructor, so this type carries no state or setup logic.
 * All loading behaviour comes from the attribute and the AbstractFormInitializer base.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Opened under "DORBEFEN_ItemTxtGrp" from the listed XML file, tied to menu "DORBEFEN_40", and
    /// requires both the extended licence and the core licence.
    /// </summary>
    [LoadForm("DORBEFEN_ItemTxtGrp", "UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, RequiredLicenceType.ProcessForceExtended, RequiredLicenceType.ProcessForceCore)]
    internal class ItemTextGroupForm : AbstractFormInitializer
    {
        // The application object is only forwarded to the base constructor.
        public ItemTextGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // This override does no work, so the form gets no extra preparation.
        public override void InitializeForm(Form form)
        {
        }

        #region Inner classes

        #region Objects

        internal class Controls
        {
            public Controls()
            { }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        #endregion Objects

        #region DataSources

        // The nested data source classes are empty and expose no names.
        internal class DataSources
        {
            public DataSources()
            { }

            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            internal class DataTables
            {
                public DataTables()
                { }
            }

            internal class UserDataSources
            {
                public UserDataSources()
                { }
            }
        }

        #endregion DataSources

        #endregion Inner classes
    }
}
