/*
 * Prepares the printer master data form. With redraw frozen, it creates a printer master data
 * document object and passes it, together with the form, to InitializeUserFields for the form's
 * user fields. Errors go to the status bar, and the form is always unfrozen.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    internal class PrinterMasterDataForm : AbstractFormInitializer
    {
        public PrinterMasterDataForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                UDFInitializator.InitializeUserFields((IUDOBean)(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData), ref form);
            }
            catch (System.Exception ex)
            {
                // The exception is reported here and not rethrown to the caller.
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
