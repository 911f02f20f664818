/*
 * Attaches an XML-defined form to a minimal initializer whose only work is a guarded freeze
 * followed by making the form visible and releasing the freeze.
 */
using System;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" }, RequiredLicenceType.Base, RequiredLicenceType.Full)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        // The constructor only passes the application to the base initializer.
        public DefectGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // If freezing throws, the message is shown on the status bar and registered with
            // ExceptionHandler, and nothing is rethrown.
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs whether or not freezing failed, so the form is never left hidden or
                // frozen by this method.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
