/*
 * Declares the item phrases form for loading from its XML layout under the ProcessForce and Basic
 * licence types, and fills in the string identifiers the class exposes. Static constructors on the
 * partial ChooseFromLists struct and the partial Controls class assign one choose-from-list id and
 * two item ids. InitializeForm and the DataSources constructors all have empty bodies.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Actions;
using CylaLia.Core.UI.Actions.Services;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Client;
using CylaLia.ProcessForce.Bridges.UILogic.Forms.Custom.ItemPhrases;
using CylaLia.ProcessForce.UI.Services;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
    partial class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        #region ChooseFromLists
        public partial struct ChooseFromLists
        {
            /// <summary>
            /// Runs once, before the first access to any static member of the struct, so GroupCFL
            /// reads "CFL_1" from that point on.
            /// </summary>
            static ChooseFromLists()
            {
                GroupCFL = "CFL_1";
            }
        }
        #endregion

        #region Controls Mapping Nested Class
        internal partial class Controls
        {
            /// <summary>
            /// Uses the same one-time static initialization: Rectangle and PhCodeETB are both set
            /// on the first static access to Controls.
            /// </summary>
            static Controls()
            {
                Rectangle = "ClassRect";
                PhCodeETB = "CodBox";
            }
        }
        #endregion

        #region DataSources Mapping Nested Class
        // Each constructor in this nesting is empty and behaves like the default one, so creating
        // these objects sets no state.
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
        #endregion
    }
}
