/*
 * Prepares the print label definition form when it opens. It freezes the form, creates an empty
 * print label definition document through the UDO factory, and passes that document and the form
 * to UDFInitializator.InitializeUserFields. Any exception is caught and shown on the status bar
 * under a message key rather than passed to the caller, and the form is unfrozen whether or not
 * setup succeeded.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    using CylaLia.Core.UI.Tools;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;
    using Factory = CylaLia.ProcessForce.API.Core.Factory;

    internal class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        #region Constructors

        public PrintLabelDefinitionForm(Application application)
            : base(application)
        {
        }

        #endregion Constructors

        #region Methods

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws while the form is changed; the finally block must undo it
                // or the form stays frozen.
                form.Freeze(true);
                // The as cast yields null rather than throwing if the created object does not
                // implement IPrintLabelDefinition.
                IPrintLabelDefinition document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition;
                // The form is passed by ref, so this call may replace the reference that the
                // finally block later unfreezes.
                UDFInitializator.InitializeUserFields(document, ref form);
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the caller carries on as if initialization had
                // finished.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion Methods

        #region Helpers
        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class DataTables
            {
            }

            internal class UserDataSources
            {
            }

            internal class DbDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }

        #endregion Helpers
    }
}
