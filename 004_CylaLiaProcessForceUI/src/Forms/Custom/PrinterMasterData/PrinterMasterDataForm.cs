/*
 * Prepares the printer master data form when it opens. It creates a printer master data document
 * through the UDO factory and has UDFInitializator set up the form's user-defined fields from it.
 * This runs inside a freeze whose unfreeze is in finally, and errors go to the status bar.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrintLabelDefinition;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Master_Data;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Tools;

using PostSharp.Patterns.Diagnostics;
using System;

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
                form.Freeze(true);
                // The document is used only as input here, and the as cast yields null for any
                // other returned type.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.udoPrinterMasterData) as IPrinterMasterData, ref form);
            }
            catch (Exception ex) { StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message); }
            finally { form.Freeze(false); }

        }

        internal class Controls
        {
        }
    }
}
