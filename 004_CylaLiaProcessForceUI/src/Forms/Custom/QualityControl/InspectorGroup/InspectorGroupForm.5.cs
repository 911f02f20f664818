/*
 * Sets up the inspector group screen. The constructor passes the application to the base
 * initializer, and InitializeForm freezes the form inside a guarded block, reports a failed
 * freeze, and then makes the form visible and unfreezes it.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Registers the inspector group screen from its XML layout with menu DORBEFEN_47 and the same
    /// licence pair.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.AbstractResponseResource, RequiredLicenceType.AbstractResourceYield)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        // Hands the application object to the base initializer and does nothing else.
        public InspectorGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // The catch covers only the freeze call; it shows the error on the status bar and
            // registers it.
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
                // Runs after success or failure alike, so a form whose freeze threw is still
                // displayed and released.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Has no members apart from an empty parameterless constructor.
        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
