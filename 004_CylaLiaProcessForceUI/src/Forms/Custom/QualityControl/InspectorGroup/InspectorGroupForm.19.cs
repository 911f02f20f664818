/*
 * Initializes the inspector group form, which the LoadForm attribute ties to its XML layout. The
 * form stays frozen during setup, and any setup failure is reported without being rethrown.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new[] { "DORBEFEN_47" }, RequiredLicenceType.API, RequiredLicenceType.Standard)]
    class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Setup belongs after this call so it runs while redraw is suspended.
                form.Freeze(true);

            }
            catch (System.Exception e)
            {
                // The exception is caught and not rethrown, so the caller continues and the
                // finally block still shows the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {

        }
    }
}
