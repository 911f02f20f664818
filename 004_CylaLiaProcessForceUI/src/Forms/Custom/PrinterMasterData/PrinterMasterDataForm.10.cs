/*
 * Sets up the printer master data form like the print label definition form. Inside a freeze, an
 * empty printer master data document from the UDO factory is passed with the form to the
 * user-field initializer. Errors go to the status bar.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    [Log]
    class PrinterMasterDataForm : AbstractFormInitializer
    {
        public PrinterMasterDataForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cPF_UDO_PrinterMasterData) as IPrinterMasterData, ref form);
            }
            catch (Exception ex)
            {
                // Uses a general form-init message key, not one specific to printer master data.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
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
    }
}
