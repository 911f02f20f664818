/*
 * Prepares the print label definition form when it opens. With the form frozen, it creates a
 * PrintLabelDefinition document through the UDO factory and passes it, with the form, to
 * UDFInitializator to set up user-defined fields. Any failure is shown on the status bar instead
 * of thrown. The nested classes hold only empty constructors.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    internal class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        [Log]
        public PrintLabelDefinitionForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redraw during setup, and the finally block unfreezes the form
                // whether setup succeeds or fails.
                form.Freeze(true);
                // The form is passed by ref, so the callee may replace the reference, and the
                // later Freeze(false) acts on whatever the variable holds then.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition, ref form);
            }
            catch (Exception error)
            {
                // The exception is not rethrown, so the caller returns normally and the failure
                // shows only as this status bar message with the exception text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", error.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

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

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
