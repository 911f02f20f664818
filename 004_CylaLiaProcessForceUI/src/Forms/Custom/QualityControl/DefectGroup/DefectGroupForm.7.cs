/*
 * Initializes one form by freezing it and then, in a finally block, showing and unfreezing it;
 * exceptions from the frozen step are reported rather than rethrown.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Attributes;

    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new string[] { "DORBEFEN_43" }, RequiredLicenceType.ProductionControl, SessionKind.Single)]
    class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

            }
            catch (System.Exception ex)
            {
                // The exception text is the only argument substituted into the status bar message.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                // Lifts the freeze set at the start of the try, so the form redraws after being
                // shown.
                form.Freeze(false);
            }
        }
    }
}
