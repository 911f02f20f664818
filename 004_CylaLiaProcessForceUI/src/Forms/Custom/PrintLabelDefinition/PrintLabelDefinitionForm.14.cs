/*
 * Prepares a print label definition form by handing a newly created print label definition
 * document to the user-field initializer while the form is frozen. Any failure during this step is
 * reported on the status bar rather than passed to the caller.
 */
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;

using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    internal class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        public PrintLabelDefinitionForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is created with an empty string as its first argument and cast with
                // as. The form goes by ref, so the initializer is allowed to replace the
                // reference.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition, ref form);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown. Only this message key and the exception text
                // reach the user.
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_PrintLblDef_FormInitError", ex.Message);

            }
            finally
            {
                // Runs after an error as well, so the form is never left frozen.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Empty nested classes reserved for control, data source and choose-from-list identifiers,
        /// with no members at present.
        /// </summary>
        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class DataTables
            {
            }

            internal class DbDataSources
            {
            }

            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
