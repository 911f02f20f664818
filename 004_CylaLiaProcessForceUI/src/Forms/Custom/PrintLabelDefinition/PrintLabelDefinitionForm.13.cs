/*
 * Sets up the print label definition form by filling in its user-defined fields from a blank
 * document that the UDO factory creates. The form is frozen during this work and unfrozen in
 * finally, so an exception cannot leave it frozen. Any failure is shown on the status bar under a
 * message key, with the exception text, and is not passed on to the caller. The nested classes
 * declare only constructors and group UID holders by kind: controls, data tables, DB and user data
 * sources, and choose-from-lists.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.MetalsheetHeader;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        #region Constructors

        public PrintLabelDefinitionForm(Application application) : base(application)
        {

        }

        #endregion

        #region Methods

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // CreateDocument gets an empty string and the PrintLabelDefinition object type,
                // and its result is cast with as. If the factory returns some other type,
                // InitializeUserFields receives null. The form is passed by ref, so the call is
                // allowed to swap the form reference that the finally block later unfreezes.
                API.UI.Tools.UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition, ref form);
            }
            catch (Exception ex)
            {
                // Catching here keeps a failed field setup from throwing out of InitializeForm.
                // The message key is specific to this form, while the exception text is shown as
                // it stands.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        #region Form Objects

        /// <summary>
        /// Class with Controls UIDs
        /// </summary>
        internal class Controls
        {
            #region Constructors

            public Controls()
            { }

            #endregion
        }

        /// <summary>
        /// Class with DataSources UIDs
        /// </summary>
        internal class DataSources
        {
            #region Constructors

            public DataSources()
            { }

            #endregion
            /// <summary>
            /// Data Tables UIDs
            /// </summary>
            internal class DataTables
            {
                #region Constructors

                public DataTables()
                { }

                #endregion

            }
            /// <summary>
            /// DBDataSources UIDs
            /// </summary>
            internal class DbDataSources
            {
                #region Constructors

                public DbDataSources()
                { }

                #endregion

            }

            /// <summary>
            /// Data UserDataSources UIDs
            /// </summary>
            internal class UserDataSources
            {
                #region Constructors

                public UserDataSources()
                { }

                #endregion

            }
        }

        /// <summary>
        /// Class with ChooseFromLists UIDs
        /// </summary>
        internal class ChooseFromLists
        {
            #region Constructors

            public ChooseFromLists()
            { }

            #endregion
        }

        #endregion
    }
}
