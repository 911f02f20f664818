/*
 * Sets up the print label definition form. While the form is frozen, an empty print label
 * definition document from the UDO factory is passed with the form to the user-field initializer.
 * Any exception is reported on the status bar instead of being thrown. The nested classes hold
 * only empty constructors.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    [Log]
    class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        public PrintLabelDefinitionForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraw while fields are set up, and the finally block thaws the
                // form even when setup throws.
                form.Freeze(true);

                // The document is created with an empty key, and the as cast passes null if the
                // factory returns another type. The form is passed by ref, so if it is replaced,
                // the finally block thaws the replacement.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cPF_UDO_PrintLabelDefinition) as IPrintLabelDefinition, ref form);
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
