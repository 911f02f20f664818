/*
 * Sets up the print label definition form when it opens. With the form frozen, it asks the factory
 * for a document of the base print label definition object type and passes it, along with the
 * form, to the user field initializer. Any exception raised during this setup is shown as a status
 * bar error instead of reaching the caller, and the form is unfrozen in the finally block.
 */
using System;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.API.Documents.BaseElements;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;

using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    class PrintLabelDefinitionForm:AbstractFormInitializer
    {
        public PrintLabelDefinitionForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                //Freezes the form to enhance its load-time.
                form.Freeze(true);

                // The document is cast to IPrintLabelDefinition, and the form is passed by ref, so
                // the initializer may replace the form variable used by the finally block below.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.Base_PrintLabelDefinition)as IPrintLabelDefinition,ref form);

            }
            catch (Exception ex)
            {
                // Swallows the failure: the caller sees only the status bar message built from
                // this key and the exception text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError",ex.Message);
            }
            finally
            {
                // This runs after both success and failure, so a failed initialization does not
                // leave the form frozen.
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
