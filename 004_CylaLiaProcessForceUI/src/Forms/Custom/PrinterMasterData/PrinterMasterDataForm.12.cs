/*
 * Sets up the printer master data form by filling in its user-defined fields from a blank
 * PrinterMasterData document that the UDO factory creates. The form stays frozen during this work
 * and is unfrozen in finally. Errors are shown on the status bar under a general message key and
 * are not passed on to the caller.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PrinterMasterData
{
    class PrinterMasterDataForm : AbstractFormInitializer
    {
        #region Constructors

        public PrinterMasterDataForm(Application application) : base(application)
        {

        }

        #endregion

        #region Methods

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The as cast gives null when the factory result is not an IPrinterMasterData. The
                // form is passed by ref, so this call may replace it.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData, ref form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        #region Form Objects

        /// <summary>
        /// Class with Controls UIDs
        /// </summary>
        internal class Controls
        {
            #region Constructors

            public Controls()
            { }

            #endregion
        }
        #endregion
    }
}
