/*
 * Declares a form initializer that its LoadForm attribute binds to a form id, an XML layout path,
 * a one-element string array and two licence types. InitializeForm makes no changes, so the form's
 * controls and data are whatever the load provides. The nested Controls, DataSources (with
 * DataTables, DbDataSources and UserDataSources) and ChooseFromLists classes have only empty
 * constructors and carry no fields or methods.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    using System.Runtime.CompilerServices;


    /// <summary>
    /// ItemGroupForm
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", @"UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new[] { "DORBEFEN_37" }, RequiredLicenceType.ProdSchedule, RequiredLicenceType.Enterprise)]
    internal class ItemGroupForm : AbstractFormInitializer
    {
        // Hands the SAP UI application object to AbstractFormInitializer unchanged; the class
        // keeps no state of its own, so instances differ only in the application they were given.
        public ItemGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Empty override: nothing on the form is set or changed here, so this class adds no setup
        // beyond what the base class and the form's load provide.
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
