/*
 * Prepares the print label definition form when it opens. With redraw suspended, it creates a
 * print label definition document through the factory and passes it, together with the form, to
 * the user field initializer. Any exception is shown on the status bar instead of being thrown,
 * and redraw resumes in every case.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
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
                // The factory gets an empty string as its first argument. The `as` cast yields
                // null if the created object does not implement the interface, and that null is
                // what the initializer then receives. The form is passed by reference, so the
                // initializer may replace the caller's form variable.
                UDFInitializator.InitializeUserFields(API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_PrintLabelDefinition) as API.Documents.PrintLabelDefinition.IPrintLabelDefinition, ref form);
            }
            catch (Exception ex)
            {
                // The error is shown to the user and swallowed here, so the caller cannot tell
                // that initialization failed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", ex.Message);
            }
            finally
            {
                // Because this runs in finally, the form is unfrozen even after a failure and does
                // not stay without redraw.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// These nested classes declare only empty constructors and no members.
        /// </summary>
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
