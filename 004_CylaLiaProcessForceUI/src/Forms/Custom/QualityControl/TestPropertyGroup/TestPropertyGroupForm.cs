/*
 * Prepares the test property group form when it opens: InitializeForm freezes it and always shows
 * and unfreezes it, and a failure is shown and logged instead of thrown.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;
    using System;

    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new[] { "DORBEFEN_50" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // Reports the failure on the status bar using the form-init message key, then
                // passes it to ExceptionHandler.RegisterError; the exception is not rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The form is made visible before it is unfrozen, in a finally block that runs
                // whether or not freezing succeeded.
                form.Visible = true;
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
