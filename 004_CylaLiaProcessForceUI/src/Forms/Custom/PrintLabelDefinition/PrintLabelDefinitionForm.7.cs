/*
 * Sets up the print label definition form when it is initialized. It creates a print label
 * definition document through the UDO factory and passes it, with the form, to the user-field
 * initializer. Screen redraw stays frozen during this work, and any failure is shown on the status
 * bar.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrintLabelDefinition
{
    class PrintLabelDefinitionForm : AbstractFormInitializer
    {
        public PrintLabelDefinitionForm(Application application) : base(application)
        {

        }
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The as cast yields null rather than throwing when the created object does not
                // implement IPrintLabelDefinition.
                var i = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrintLabelDefinition) as CylaLia.ProcessForce.API.Documents.PrintLabelDefinition.IPrintLabelDefinition;
                UDFInitializator.InitializeUserFields(i, ref form);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PrintLblDef_FormInitError", new object[] { e.Message });
            }
            finally
            {
                // This runs even after an exception, so the form is never left frozen. Because
                // form is passed by ref above, it unfreezes whatever form the initializer left in
                // the variable.
                form.Freeze(false);
            }

        }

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
