/*
 * Prepares the defect group form: InitializeForm freezes it, reports any exception to the status
 * bar and ExceptionHandler, and then makes it visible and unfrozen whether or not an exception
 * occurred.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" }, RequiredLicenceType.API, RequiredLicenceType.Standard)]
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
            catch (System.Exception e)
            {
                // Errors are reported twice: on the status bar under the shared form-init message
                // key, and to ExceptionHandler with the full exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs whether or not initialization threw, so the user gets the form back.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {

        }
    }
}
