/*
 * Sets up the test property group form. The LoadForm attribute names the DORBEFEN_TestPrpGrp type,
 * its XML layout and its licence types. InitializeForm runs the same freeze, report and unfreeze
 * steps as the other quality control initializers.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// Binds this initializer to the DORBEFEN_TestPrpGrp form type and its layout file; both
    /// QualityControl and Standard licence types are listed as required.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(Application application) : base(application)
        {
        }

        // Freeze(true) and Freeze(false) bracket the setup. The finally block makes sure the
        // freeze is released and the form is shown even when an exception was caught.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // An exception from freezing is shown to the user and logged here rather than
                // thrown to the caller.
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
