/*
 * Prepares the print label definition form as it opens. With the form frozen, it creates a label
 * definition document through the UDO factory and passes it, with the form, to the user field
 * initializer. Any exception is shown on the status bar and not rethrown, so the caller carries on
 * as if initialization finished. The form is unfrozen afterwards, whether or not an error
 * occurred.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        public PrintLabelDefinitionForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The as cast yields null instead of throwing if the factory returns an object
                // that does not implement IPrintLabelDefinition.
                var labelDefinitionDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptPrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                // The form goes by ref, so the initializer can swap the reference; the finally
                // block then unfreezes whichever form the variable holds.
                UDFInitializator.InitializeUserFields(labelDefinitionDocument, ref form);
            }
            catch (Exception iEx)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", iEx.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal Controls()
            {
            }
        }

        internal class DataSources
        {
            internal DataSources()
            {
            }

            internal class DataTables
            {
                internal DataTables()
                {
                }
            }

            internal class DbDataSources
            {
                internal DbDataSources()
                {
                }
            }

            internal class UserDataSources
            {
                internal UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            internal ChooseFromLists()
            {
            }
        }
    }
}
