/*
 * Registers the Reason Ncmr form through LoadForm and prepares it when it opens. InitializeForm
 * freezes the form, reports any exception to the status bar and the exception handler without
 * rethrowing it, and finally shows and unfreezes it. Controls, DataSources with its
 * UserDataSources, and ChooseFromLists are nested here and hold no members.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    using Core.UI.Attributes;
    using Core.UI.Forms;
    using Core.UI.Tools;
    using Core.Exceptions;
    using SAPbouiCOM;

    /// <summary>
    /// Binds the form type id to its XML layout file and lists QualityControl and Standard as the
    /// required licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new string[] { "DORBEFEN_5" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(Application application)
            : base(application)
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
                // After an error is reported, control still reaches the finally block and the form
                // opens.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // These steps sit in finally, so a failed freeze still leaves the form visible and
                // unfrozen.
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
            {
            }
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
