/*
 * Initializes the inspection level form, which the LoadForm attribute binds to its XML layout, the
 * DORBEFEN_OILV object and two licence types. InitializeForm does nothing beyond freezing the
 * form. Errors go to the status bar and the error register.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectionLevel
{
    [LoadForm("DORBEFEN_InspectionLvl", @"UI/Forms/Custom/QualityControl/InspectionLevel/DORBEFEN_InspectionLevelForm.xml", new[] { "DORBEFEN_OILV" }, RequiredLicenceType.LicencesQualityControl, RequiredLicenceType.LicenseFullVersion)]
    internal class InspectionLevelForm : AbstractFormInitializer
    {
        public InspectionLevelForm(Application application)
            : base(application)
        {
        }
       
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops repainting while the form is set up.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visibility and unfreezing sit in finally, so an exception cannot leave the form
                // hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
   
        internal class Controls
        {
        }
    }
}
