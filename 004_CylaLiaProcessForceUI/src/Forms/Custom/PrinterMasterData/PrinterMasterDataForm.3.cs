/*
 * Prepares the printer master data form by creating an empty printer master data document from the
 * UDO factory. The user field initializer then applies that document to the form while the form is
 * frozen.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    class PrinterMasterDataForm : AbstractFormInitializer
    {
        public PrinterMasterDataForm(Application application) : base(application)
        {
        }

        [Log(AttributePriority = 1)]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                IPrinterMasterData printerMasterData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterDataDocument) as IPrinterMasterData;
                UDFInitializator.InitializeUserFields(printerMasterData, ref form);
            }
            catch (Exception ex)
            {
                // Reports failure under a general ProcessForce form-init message key and passes
                // along the exception text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Unfreezes on every path, so an error cannot leave the form frozen.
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
