/*
 * Initializes the DORBEFEN_ReasonNcmr form: InitializeForm freezes it, reports any exception both
 * on the status bar and to the error handler, and then always shows the form and lifts the freeze.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Binds form type DORBEFEN_ReasonNcmr to its layout file; loading needs both the quality-control
    /// and base licences.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new[] { "DORBEFEN_5" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    [Log]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze is the only step inside the try, so only its failure reaches the catch.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The error text is passed as the single argument of the localized init-error
                // message, and the exception is then handed on for central recording.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs whether or not freezing failed, so the user always gets a visible,
                // unfrozen form.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // The nested name holders below declare no members in this class.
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
