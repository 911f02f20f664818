/*
 * Initializes the form registered by the attribute below. It freezes the form and then always
 * reaches the finally block, which shows and unfreezes it. Any exception is reported on the status
 * bar and then registered with the exception handler before that block runs.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Base;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Registers form type "DORBEFEN_ReasonNcmr" with its XML layout and menu "DORBEFEN_5" under the
    /// stated licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new string[] { "DORBEFEN_5" }, RequiredLicenceType.Both, RequiredLicenceType.Standard)]
    class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // If this call throws, control passes to the catch and then to finally, which
                // still shows and unfreezes the form.
                form.Freeze(true);

                return;
            }
            catch (Exception exc)
            {
                // The failure is reported twice: first as a status bar message built from a key
                // and the exception text, then through RegisterError with showUserMessage set and
                // the exception object passed along.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, showUserMessage: true, exc: exc);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }

        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }

    }
}
