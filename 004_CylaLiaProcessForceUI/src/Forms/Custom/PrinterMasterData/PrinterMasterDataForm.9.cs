/*
 * Prepares the printer master data form when it opens. With the form frozen, it builds a
 * PrinterMasterData document through the UDO factory and passes it, with the form, to
 * UDFInitializator to set up user-defined fields. Failures are reported on the status bar.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    internal class PrinterMasterDataForm : AbstractFormInitializer
    {
        [Log]
        public PrinterMasterDataForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                UDFInitializator.InitializeUserFields((Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData), ref form);
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", error.Message);
            }
            finally
            {
                // Runs even when setup throws, so the form is unfrozen on both the success and the
                // error path.
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
