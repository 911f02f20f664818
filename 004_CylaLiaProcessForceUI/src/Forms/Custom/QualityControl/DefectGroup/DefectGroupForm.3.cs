/*
 * Prepares the defect group form when it is loaded, using the same initializer pattern as the
 * defect form. InitializeForm freezes the form while it works and reports any exception to the
 * user and to ExceptionHandler. It then makes the form visible and unfreezes it. The nested
 * Controls class has no members.
 */
using CylaLia.ProcessForce.Classes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    using NLog;
    using SAPbouiCOM;
    using System;

    using Core.Exceptions;
    using Core.UI.Attributes;
    using Core.UI.Forms;
    using Core.UI.Tools;

    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[]
    {
        "DORBEFEN_43"
    }, RequiredLicenceType.Base, RequiredLicenceType.POP)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application) : base(application)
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
                // Only reached if Freeze(true) throws, since it is the only call in the try block.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block shows and unfreezes the form even after a failed freeze.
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
