/*
 * Sets up the reason group screen. The constructor hands the application to the base initializer,
 * and InitializeForm tries to freeze the form, reports a failure, and then shows and unfreezes it
 * regardless.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// Registers the reason group screen from its XML layout with menu DORBEFEN_45 and the same
    /// licence pair as the other quality-control screens.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.AbstractResponseResource, RequiredLicenceType.AbstractResourceYield)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        // Forwards the application object to the base initializer with no further work.
        public ReasonGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Only the freeze call is inside the try, so a failure there is shown on the status
            // bar and registered.
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Reached whether or not freezing threw, so the form is displayed and released
                // either way.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Holds nothing but an empty parameterless constructor.
        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
