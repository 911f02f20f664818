/*
 * Initializes the acceptance quality limit form, which the LoadForm attribute ties to its XML
 * layout, the DORBEFEN_OAQL object and two licence types. InitializeForm only freezes the form. A
 * failure is shown on the status bar and then registered.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.AcceptanceQualityLimit
{
    [LoadForm("DORBEFEN_AccQualLmt", @"UI/Forms/Custom/QualityControl/AcceptanceQualityLimit/DORBEFEN_AcceptanceQualityLimitForm.xml", new[] { "DORBEFEN_OAQL" }, RequiredLicenceType.LicencesQualityControl, RequiredLicenceType.LicenseFullVersion)]
    internal class AcceptanceQualityLimitForm : AbstractFormInitializer
    {
        public AcceptanceQualityLimitForm(Application application) : base(application)
        {
        }
       
        public override void InitializeForm(Form form)
        {
            try
            {
                // The freeze holds off redrawing until the finally block releases it.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs even after an error, so the form is never left hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
   
        internal class Controls
        {
        }
    }
}
