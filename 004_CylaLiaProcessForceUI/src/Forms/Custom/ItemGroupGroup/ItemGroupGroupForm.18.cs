/*
 * Declares a form initializer whose LoadForm attribute pairs it with a form id, an XML layout
 * path, a one-element string array and the same two licence types as the item group form. Its
 * InitializeForm is empty, so the form is left as loaded. The nested classes Controls,
 * DataSources, with its DataTables, DbDataSources and UserDataSources, and ChooseFromLists each
 * hold only an empty constructor and no other members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    using System.Runtime.CompilerServices;


    /// <summary>
    /// ItemGroupGroupForm
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", @"UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new[] { "DORBEFEN_38" }, RequiredLicenceType.ProdSchedule, RequiredLicenceType.Enterprise)]
    internal class ItemGroupGroupForm : AbstractFormInitializer
    {
        // Forwards the SAP UI application object to the base class without change; no fields are
        // set here, so the instance holds nothing beyond what the base keeps.
        public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        // Does nothing, so no title, caption or data source is altered after loading; any setup
        // for this form has to be added here.
        public override void InitializeForm(Form form)
        {
        }

        /// <summary>
        /// Controls
        /// </summary>
        internal class Controls
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public Controls()
            {
            }
        }

        /// <summary>
        /// DataSources
        /// </summary>
        internal class DataSources
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public DataSources()
            {
            }

            /// <summary>
            /// DataTables
            /// </summary>
            internal class DataTables
            {
                /// <summary>
                /// Constructor
                /// </summary>
                public DataTables()
                {
                }
            }

            /// <summary>
            /// DbDataSources
            /// </summary>
            internal class DbDataSources
            {
                /// <summary>
                /// Constructor
                /// </summary>
                public DbDataSources()
                {
                }
            }

            /// <summary>
            /// UserDataSources
            /// </summary>
            internal class UserDataSources
            {
                /// <summary>
                /// Constructor
                /// </summary>
                public UserDataSources()
                {
                }
            }
        }

        /// <summary>
        /// ChooseFromLists
        /// </summary>
        internal class ChooseFromLists
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public ChooseFromLists()
            {
            }
        }
    }
}
