/*
 * Prepares the NCMR reason form when it is loaded. The constructor passes the Application to the
 * base initializer. InitializeForm freezes the form and routes any exception to the status bar and
 * to ExceptionHandler. In its finally block it shows the form and unfreezes it. The nested
 * Controls, DataSources with UserDataSources, and ChooseFromLists classes hold only empty
 * constructors.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    using System;
    using Core.UI.Attributes;
    using Core.UI.Forms;
    using NLog;
    using SAPbouiCOM;

    using Core.Exceptions;
    using Core.UI.Tools;
    using ProcessForce.Classes;

    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new[]
    {
        "DORBEFEN_5"
    }, RequiredLicenceType.Base, RequiredLicenceType.POP)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Reached only when Freeze(true) throws; the message key is the same one the other
                // QualityControl forms use.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Because this is in finally, the form becomes visible and Freeze(false) is called
                // even after a caught exception.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
            	{}
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
