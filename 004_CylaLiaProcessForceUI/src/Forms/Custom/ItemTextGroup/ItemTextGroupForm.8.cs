/*
 * Registers the item text group form through its LoadForm attribute, with an initializer that does
 * nothing. When InitializeForm receives the form it leaves it untouched. The nested classes for
 * controls, data tables, database and user data sources, and choose-from lists carry only empty
 * constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Registers the item text group form under "DORBEFEN_ItemTxtGrp" with its layout file and
    /// "DORBEFEN_40", requiring both the generic forms and ProcessForce licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemTxtGrp", @"UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, RequiredLicenceType.GenericForms, RequiredLicenceType.ProcessForce)]
    class ItemTextGroupForm : AbstractFormInitializer
    {
        // Forwards the application object to the base initializer and keeps no state of its own.
        public ItemTextGroupForm(SAPbouiCOM.Application application) : base(application) { }
        
        // Nothing is configured here, so combos, matrices and data sources are left untouched
        // after loading.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        #region Nested type: Controls

        // Controls
        internal class Controls
        {
            public Controls()
            {
            }
        }

        #endregion

        #region Nested type: DataSources

        // Data Sources
        internal class DataSources
        {
            public DataSources()
            {
            }

            #region Nested type: DataTables

            /// <summary>
            /// Each of the three nested holders under DataSources defines no fields, only an empty
            /// constructor.
            /// </summary>
            internal class DataTables
            {
                public DataTables()
                {
                }
            }

            #endregion

            #region Nested type: DbDataSources

            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            #endregion

            #region Nested type: UserDataSources

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }

            #endregion
        }

        #endregion

        #region Nested type: ChooseFromLists

        // ChooseFromLists is an empty holder as well.
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        #endregion
    }
}
