/*
 * Sets up the printer master data form when it opens. With the form frozen, it creates a document
 * of the base printer master data type and hands it, with the form, to the user field initializer.
 * Any failure is reported on the status bar, and the form is unfrozen in the finally block.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    class PrinterMasterDataForm : AbstractFormInitializer
    {
        public PrinterMasterDataForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                //Freezes the form to enhance its load-time.
                form.Freeze(true);

                // Passes the form by ref, so the initializer can replace the form variable.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.Base_PrinterMasterData) as IPrinterMasterData,ref form);
            }
            catch (Exception ex)
            {
                // The exception is consumed here and reported only through this message key and
                // its text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError",ex.Message);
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
