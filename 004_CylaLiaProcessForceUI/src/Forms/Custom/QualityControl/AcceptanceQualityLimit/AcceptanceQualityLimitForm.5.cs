/*
 * Prepares the acceptance quality limit form when it loads. The form is frozen in try, any
 * exception raised there goes to the status bar and the error handler, and the finally block then
 * shows the form and releases the freeze.
 */
#region using
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
#endregion

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.AcceptanceQualityLimit
{
    /// <summary>
    /// Registers the form for the DORBEFEN_OAQL object, loadable with a Production or Full licence.
    /// </summary>
    [LoadForm("DORBEFEN_AccQualLmt", @"UI/Forms/Custom/QualityControl/AcceptanceQualityLimit/DORBEFEN_AcceptanceQualityLimitForm.xml", new string[] { "DORBEFEN_OAQL" }, RequiredLicenceType.Production, RequiredLicenceType.Full)]
    class AcceptanceQualityLimitForm : AbstractFormInitializer
    {
        public AcceptanceQualityLimitForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The error is shown to the user first, and then it is registered with the
                // exception handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Because this runs in finally, the form becomes visible and is unfrozen even when
                // the try block throws.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
