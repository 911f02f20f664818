/*
 * Initializes the printer master data form. While the form is frozen, it creates a printer master
 * data document via the factory and passes it with the form to the user field initializer. Any
 * exception is reported on the status bar.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    internal class PrinterMasterDataForm : AbstractFormInitializer
    {
        public PrinterMasterDataForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // If the created object does not implement the interface, the cast gives null, and
                // the initializer receives that null.
                UDFInitializator.InitializeUserFields(API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData, ref form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Because this is in finally, redraw resumes even when initialization throws.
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
