/*
 * When the form opens, it is frozen, an empty DORBEFEN_PRN document is created from the factory,
 * and that document is passed with the form to UDFInitializator. The finally block unfreezes the
 * form. Errors are shown on the status bar instead of being thrown.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MasterData.WorkStation;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.ProcessForce.API.Documents.WorkStationOperation;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    /// <summary>
    /// Sets up the printer master data form so it shows the user fields of a DORBEFEN_PRN document.
    /// </summary>
    class PrinterMasterDataForm : AbstractFormInitializer
    {
        public PrinterMasterDataForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The `as` cast gives null instead of throwing if the created object is not an
                // IPrinterMasterData.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_PRN) as IPrinterMasterData, ref form);
            }
            catch (System.Exception ex)
            {
                // This form reports through the general ProcessForce init error key, not a
                // printer-specific key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[1] { ex.Message });
            }
            finally
            {
                form.Freeze(false);
            }
        }       

        class Controls
        {
            public Controls() { }

        }
    }
}
