/*
 * Registers the Test Property Group form: the attribute gives its form ID, XML layout path, one ID
 * and the QualityControl and ProcessForce licence requirements. InitializeForm freezes the form
 * and catches and logs any failure. A finally block then makes the form visible and unfreezes it
 * on every path.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    using System;

    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;

    [LoadForm("DORBEFEN_TestPrpGrp", @"UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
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
                // The freeze holds off redraws and is always lifted in the finally block below.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Failures are reported on the status bar and then registered, so the method
                // returns without throwing.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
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
