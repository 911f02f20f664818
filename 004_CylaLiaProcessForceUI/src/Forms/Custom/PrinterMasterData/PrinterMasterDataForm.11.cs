/*
 * Prepares the printer master data form. With the form frozen, it creates a printer master data
 * document through the UDO factory and hands it, with the form by ref, to the user field
 * initializer. Errors are shown on the status bar under their own message key and are not
 * rethrown. The finally block unfreezes the form even if creation or initialization fails.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    class PrinterMasterDataForm : AbstractFormInitializer
    {
        public PrinterMasterDataForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                var printerMasterDataDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptPrinterMasterData) as IPrinterMasterData;
                UDFInitializator.InitializeUserFields(printerMasterDataDocument, ref form);
            }
            catch (Exception iEx)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", iEx.Message);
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
    }
}
