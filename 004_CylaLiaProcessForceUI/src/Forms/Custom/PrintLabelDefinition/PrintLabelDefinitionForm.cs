/*
 * Sets up the print label definition form when it opens. While the form is frozen, it creates a
 * print label definition document through the UDO factory and passes it to UDFInitializator to set
 * up the form's user-defined fields. The unfreeze sits in finally, so a failure cannot leave the
 * form frozen. Errors are shown in the status bar rather than rethrown.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Master_Data;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Tools;

using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        public PrintLabelDefinitionForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is not stored anywhere and serves only as input to
                // InitializeUserFields. The as cast gives null if the factory returns some other
                // type.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.udoPrintLabelDefinition) as IPrintLabelDefinition, ref form);
            }
            catch (Exception ex) { StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", ex.Message); }
            finally { form.Freeze(false); }

        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class DataTables { }
            internal class DbDataSources { }

            internal class UserDataSources { }
        }

        internal class ChooseFromLists
        {
        }
    }
}
