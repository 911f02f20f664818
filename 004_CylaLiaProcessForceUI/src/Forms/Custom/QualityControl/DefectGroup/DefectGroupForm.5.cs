/*
 * Registers the Defect Group form through LoadForm, with its own type id and XML layout, and
 * prepares it when it opens. InitializeForm freezes the form, reports any failure, and then shows
 * and unfreezes it in a finally block. Only an empty Controls class is nested.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    using Core.Exceptions;
    using Core.UI.Attributes;
    using Core.UI.Forms;
    using Core.UI.Tools;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new string[] { "DORBEFEN_43" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The error goes to the status bar and the exception handler and is swallowed, so
                // the caller sees initialization finish normally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Being in finally, these two steps also run after a failed Freeze(true).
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
