/*
 * Prepares the printer master data form. A printer master data document from the UDO factory is
 * passed with the form to the user-field initializer. Redraw stays frozen meanwhile, and errors go
 * to the status bar.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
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
                var i = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as CylaLia.ProcessForce.API.Documents.PrinterMasterData.IPrinterMasterData;
                UDFInitializator.InitializeUserFields(i, ref form);
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the caller of InitializeForm does not see the
                // failure.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
            }
            finally
            {
                form.Freeze(false);
            }

        }

        internal class Controls
        {
        }
    }
}
