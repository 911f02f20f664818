/*
 * Freezes the defect group form, then shows it and lifts the freeze in a finally block, so a
 * failed freeze is reported but does not leave the form hidden.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Maps form type DORBEFEN_DefectGrp to its layout file, limited to the listed licence types.
    /// </summary>
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml",
        new string[] { "DORBEFEN_43" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Corporate_PLUS)]
    class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // The status bar gets the shared form-init error key plus the exception text, and
                // the same exception is then registered with the flag set to true.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                // Freeze(false) follows Freeze(true), so the form ends unfrozen on both the
                // success and the failure path.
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
