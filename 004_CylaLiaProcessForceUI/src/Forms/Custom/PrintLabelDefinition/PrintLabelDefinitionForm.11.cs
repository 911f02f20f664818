/*
 * Sets up the print label definition form when it is initialized. While the form is frozen, it
 * creates a print label definition document through the UDO factory and passes it, with the form,
 * to the user-field initializer. Any exception is shown as a status bar error under a message key,
 * and the form is unfrozen in every case. The nested Controls, DataSources and ChooseFromLists
 * classes hold only constructors.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        #region IFormSAPEvents Members

        public PrintLabelDefinitionForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws while fields are added, and the finally block releases it
                // even when creation or initialization throws, so the form is never left frozen.
                form.Freeze(true);
                // The document is created with an empty string as its first argument, and the 'as'
                // cast yields null if the factory returns another type.
                var vPrintLabelDefinition = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                // The form goes by ref, so the initializer may replace the reference, and the
                // finally block then unfreezes whatever form it holds.
                UDFInitializator.InitializeUserFields(vPrintLabelDefinition, ref form);
            }
            catch (Exception ex)
            {
                // The exception text goes along with the message key, so the status bar can show
                // the cause.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        #endregion                   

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
