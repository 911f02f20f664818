/*
 * Adds user-defined fields to a printer master data form, using a printer master data document
 * newly created by the factory as the source. The form is frozen meanwhile, and failures are
 * reported on the status bar.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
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
                // The document is created with an empty string argument and cast with as. The form
                // is passed by ref.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData, ref form);
            }
            catch (Exception ex)
            {
                // Uses a shared ProcessForce message key, and the exception is swallowed here.
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Runs on success and on failure alike.
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
