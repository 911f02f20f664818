#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    using System;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;

    /// <summary>
    /// Opens from the layout file under form type DORBEFEN_TestPrpGrp; either a ProcessForce or a
    /// Trial licence allows it, and DORBEFEN_50 is passed as the attribute's string list.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Trial)]
    internal class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Freezes the form while it is set up; a failure goes to the status bar and the error log,
        // and the screen is shown anyway.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs in finally so the screen always becomes visible and unfrozen, even after a
                // setup error.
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
#pragma warning restore 1591
