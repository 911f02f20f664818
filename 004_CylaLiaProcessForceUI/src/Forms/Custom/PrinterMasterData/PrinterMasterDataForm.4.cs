/*
 * Prepares the printer master data form when it opens. It creates an empty printer master data
 * document through the UDO factory and passes that document and the form to
 * UDFInitializator.InitializeUserFields. The form stays frozen during this work. Any exception is
 * shown on the status bar and not rethrown, and the finally block unfreezes the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    internal class PrinterMasterDataForm : AbstractFormInitializer
    {
        #region Constructors
        public PrinterMasterDataForm(Application application)
             : base(application)
        {
        }
        #endregion Constructors

        #region Methods

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The as cast gives null instead of throwing when the created object is not an
                // IPrinterMasterData.
                API.Documents.PrinterMasterData.IPrinterMasterData document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                UDFInitializator.InitializeUserFields(document, ref form);
            }
            catch (Exception e)
            {
                // Unlike the two print forms above, this one reports through the shared
                // ProcessForce form-init error key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion Methods

        #region Helpers
        internal class Controls
        {
        }
        #endregion Helpers
    }
}
