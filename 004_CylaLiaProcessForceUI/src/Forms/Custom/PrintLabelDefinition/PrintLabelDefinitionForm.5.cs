/*
 * Prepares the print label definition form. With redraw frozen, it creates a print label
 * definition document object and passes it, together with the form, to
 * UDFInitializator.InitializeUserFields, which works on the form's user fields. Any exception is
 * shown on the status bar instead of being thrown, and the form is unfrozen in the finally block.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    internal class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        public PrintLabelDefinitionForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The form is passed by ref, so if InitializeUserFields replaces the reference,
                // the later Freeze(false) acts on the replacement.
                UDFInitializator.InitializeUserFields((IUDOBean)(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as IPrintLabelDefinition), ref form);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", ex.Message);
            }
            finally
            {
                // This runs after success or failure, so an exception does not leave the form
                // frozen.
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
