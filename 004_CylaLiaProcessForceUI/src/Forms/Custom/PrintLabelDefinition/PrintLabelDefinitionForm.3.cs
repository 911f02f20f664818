/*
 * Sets up the print label definition form when it opens. It builds an empty print label definition
 * document through the UDO factory and hands it, together with the form, to the user field
 * initializer, all while the form is frozen. Any exception is shown on the status bar rather than
 * thrown.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        public PrintLabelDefinitionForm(Application application) : base(application)
        {
        }

        [Log(AttributePriority = 1)]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from repainting while fields are added. The finally
                // block unfreezes it on every path, including failure.
                form.Freeze(true);
                // The as cast yields null if the factory returns a different type.
                IPrintLabelDefinition printLabelDefinition = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinitionDocument) as IPrintLabelDefinition;
                // The form is passed by ref, so the callee may replace the reference that the
                // finally block later unfreezes.
                UDFInitializator.InitializeUserFields(printLabelDefinition, ref form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", ex.Message);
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
