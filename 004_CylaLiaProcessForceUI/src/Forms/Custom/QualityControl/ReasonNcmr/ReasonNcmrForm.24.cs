/*
 * Sets up the non-conformance reason screen, form type DORBEFEN_ReasonNcmr: InitializeForm freezes
 * the form passed to it, catches and reports a failure there to the user and to ExceptionHandler,
 * then in a finally block makes the form visible and unfreezes it.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    using PostSharp.Patterns.Diagnostics;

    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.UI.Forms;

    using System;

    /// <summary>
    /// Opens the non-conformance reason screen from menu entry DORBEFEN_5, gated by the Quality
    /// licence and a Standard user licence.
    /// </summary>
    [LogDetails]
    [LoadForm(
        formType: "DORBEFEN_ReasonNcmr", 
        formResource: "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml",
        menuPositions: new[] { "DORBEFEN_5" }, 
        requiredLicenceType: RequiredLicenceType.Quality,
        requiredUserLicenceType: RequiredLicenceType.Standard)]

    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(global::SAPbouiCOM.Application application) : base(application) { }

        // LogExceptions logs exceptions that leave this method; those from Freeze(true) are caught
        // inside, so only ones raised in the finally block reach it.
        [LogExceptions]
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The exception is shown to the user and registered but not rethrown, so
                // InitializeForm still returns normally after it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }

        }

        internal class Controls { }
        internal class DataSources
        {
            internal class UserDataSources { }
        }
        internal class ChooseFromLists { }

    }
}
