/*
 * Runs when the form registered below opens. InitializeForm freezes it, and the finally block
 * makes it visible and unfreezes it on both the normal path and the error path. An exception
 * thrown while freezing goes to the status bar and to the shared exception handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Base;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Registers form type "DORBEFEN_DefectGrp" with its XML layout and menu "DORBEFEN_43" under the
    /// stated licence types.
    /// </summary>
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new string[] { "DORBEFEN_43" }, RequiredLicenceType.Both, RequiredLicenceType.Standard)]
    class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                return;
            }
            catch (Exception exc)
            {
                // Every form initializer in this document passes the same message key here,
                // together with the exception text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, showUserMessage: true, exc: exc);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }

        }

        // Declares no members, so no control identifiers are used by this form's code.
        internal class Controls
        {
        }

    }
}
