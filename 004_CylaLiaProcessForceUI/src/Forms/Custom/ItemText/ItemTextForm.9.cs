/*
 * Registers the item text form through its LoadForm attribute. It adds no setup of its own,
 * because InitializeForm is empty and the nested classes have only empty constructors. Whatever
 * happens when the form loads comes from the attribute and the AbstractFormInitializer base.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    /// <summary>
    /// Opened under "DORBEFEN_IText" from the listed XML file, tied to menu "DORBEFEN_39", and requires
    /// both the extended licence and the core licence.
    /// </summary>
    [LoadForm("DORBEFEN_IText", "UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new string[] { "DORBEFEN_39" }, RequiredLicenceType.ProcessForceExtended, RequiredLicenceType.ProcessForceCore)]
    internal class ItemTextForm : AbstractFormInitializer
    {
        // The application object is passed straight to the base constructor, and nothing is stored
        // here.
        public ItemTextForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Left empty on purpose in effect: the override does nothing, so the form gets no extra
        // preparation after it loads.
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

        // The data source holders for database sources, data tables and user sources contain
        // nothing.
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
