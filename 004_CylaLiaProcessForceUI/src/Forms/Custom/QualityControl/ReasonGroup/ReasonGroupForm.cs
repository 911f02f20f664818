/*
 * Prepares the reason group form when it opens: InitializeForm freezes it and always shows and
 * unfreezes it afterwards, reporting any failure instead of throwing.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;

    using System;

    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new[] { "DORBEFEN_45" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Only this call is inside the try, so the catch handles a failure to freeze the
                // form.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Unfreezing in finally also runs when Freeze(true) failed, so the form is not
                // left frozen or hidden.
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
