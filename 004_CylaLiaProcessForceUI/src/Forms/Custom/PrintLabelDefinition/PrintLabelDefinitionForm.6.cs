/*
 * When the form opens, it is frozen, an empty DORBEFEN_PLD document is created through
 * UdoFactoryClass, and that document is passed with the form to UDFInitializator. The form is then
 * unfrozen. Any exception raised during setup is shown on the status bar and does not reach the
 * caller.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    /// <summary>
    /// Sets up the print label definition form so it shows the user fields of a DORBEFEN_PLD document.
    /// </summary>
    class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        public PrintLabelDefinitionForm(Application application) : base(application) { }

        /// <summary>
        /// The form is frozen inside the try and unfrozen in the finally block, so it becomes
        /// redrawable again whether setup succeeds or throws.
        /// </summary>
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is created with an empty string as its first argument. The `as`
                // cast yields null instead of throwing if the factory returns something that is
                // not an IPrintLabelDefinition.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_PLD) as IPrintLabelDefinition, ref form);              
            }
            catch (System.Exception ex)
            {
                // The key selects the error text, and the exception message is passed as its
                // single format argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", new object[1] { ex.Message });
            }
            finally
            {
                form.Freeze(false);
            }
        }

        class Controls
        {
            public Controls() { }

        }

        class DataSources
        {
            public DataSources() { }

            class DataTables
            {
                public DataTables() { }
            }

            class DbDataSources
            {
                public DbDataSources() { }
            }

            class UserDataSources
            {
                public UserDataSources() { }
            }

        }

        class ChooseFromLists
        {
            public ChooseFromLists() { }

        }

    }
}
