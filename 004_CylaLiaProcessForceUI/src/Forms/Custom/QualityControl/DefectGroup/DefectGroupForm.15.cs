/*
 * Sets up the DefectGroup form: LoadForm names its XML layout and requires both the QualityControl
 * and ProcessForce licences, and InitializeForm freezes the form, then in every case shows it and
 * lifts the freeze.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    internal class DefectGroupForm : AbstractFormInitializer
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs even when Freeze(true) threw, so a failed freeze still ends with the
                // form made visible and Freeze(false) called.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
