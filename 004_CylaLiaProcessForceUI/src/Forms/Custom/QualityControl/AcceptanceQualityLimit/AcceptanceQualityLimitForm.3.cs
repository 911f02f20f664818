/*
 * Sets up the acceptance quality limit form when it opens. The form is frozen, any failure is
 * reported, and the form is then shown and unfrozen at the end.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.AcceptanceQualityLimit
{
    /// <summary>
    /// Binds form type DORBEFEN_AccQualLmt to its XML layout and the DORBEFEN_OAQL object, and requires
    /// the QualityControl and Standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_AccQualLmt", "UI/Forms/Custom/QualityControl/AcceptanceQualityLimit/DORBEFEN_AcceptanceQualityLimitForm.xml", new[] { "DORBEFEN_OAQL" }, global::RequiredLicenceType.QualityControl, global::RequiredLicenceType.Standard)]
    internal class AcceptanceQualityLimitForm : AbstractFormInitializer
    {
        public AcceptanceQualityLimitForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing is the only step in the try block, so the catch handles only an
                // exception thrown by Freeze itself.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // The error is shown on the status bar under a message key and is also registered
                // with the shared exception handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // This runs even after an error, so the form is not left hidden or frozen.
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
    }
}
